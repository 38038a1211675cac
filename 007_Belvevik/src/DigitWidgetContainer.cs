/*
 * Lays out a list of child widgets in a row or column, each placed after the previous one by its
 * measured size plus padding. Children are added with AddWidgetsInOrder, which reparents them and
 * lays them out without animation. Hiding takes effect at once. Showing is deferred: the widget is
 * queued in an activating list, measured, and only switched on when repositioning finishes.
 * Animated moves use TweenPosition components tagged with this container's own tween group index.
 * The group's finish callback, or a direct call when nothing animates, clears the pending lists
 * and raises onReposition. CascadeActiveState and RestoreActiveState briefly activate this
 * container and its parent containers so bounds can be measured while hidden.
 */
using UnityEngine;
using System.Collections.Generic;

using Belvevik.Kotr.View.DigitWidgets.API;
using System;

/// <summary>
/// Raised at the end of each reposition pass, after queued widgets have been switched on.
/// </summary>
[RequireComponent(typeof(TweenGroup))]
[ExecuteInEditMode]
[AddComponentMenu("NGUI/Interaction/DigitColumn")]
public class DigitWidgetContainer : MonoBehaviour, ICascadeableActive
{
    public delegate void OnReposition(GameObject gameObject);
    public OnReposition onReposition;

	[SerializeField] bool _horizontal;
	[SerializeField] TweenGroup _tweenGroup;
	/// <summary>
	/// Set by SetWidgetsActive so that LateUpdate runs a single reposition for a whole batch of
	/// changes.
	/// </summary>
	[SerializeField] bool _repositionNow;

    public bool AnimateReposition = true;
    public bool ChildrenOverlap;
    public bool ReverseChildOrder;

    [SerializeField]
    private float _tweenTime = 0.5f;

	private float _padding;

	private List<GameObject> _widgets = new List<GameObject>();
	/// <summary>
	/// Widgets waiting to be shown; they are laid out as if active but only activated in
	/// RepositionsFinished.
	/// </summary>
	private List<GameObject> _activatingWidgets = new List<GameObject>();
	private List<GameObject> _deactivatingWidgets = new List<GameObject>();

	/// <summary>
	/// Saved by CascadeActiveState and put back by RestoreActiveState.
	/// </summary>
	private bool _selfWasActive;
    private bool _selfWasActiveInHeirarchy;

	/// <summary>
	/// Shared by all instances and decremented in Awake, so containers get -100, -101 and so on as
	/// distinct tween group indices.
	/// </summary>
	private static int nextAvailableTweenGroupIndex = -100;

    private int _ourTweenGroupIndex;

    /// <summary>
    /// Count of children that are active. It is raised on add and on finished activation, and
    /// lowered on deactivation. Reposition reads it to decide whether to play the tween group.
    /// </summary>
    private int _numActiveWidgets;

    private Vector3 _offsetPos;

    public ICascadeableActive ParentContainer { get; set; }

    public bool Horizontal { get { return _horizontal; } set { _horizontal = value; } }

	public void ForceReposition(bool dontAnimate = false)
	{
		Reposition(dontAnimate);
	}

	public List<GameObject> GetWidgets()
	{
		return _widgets;
	}

	public Vector3 Offset
	{
		get { return _offsetPos; }

		set
		{
			// Each component is floored, so (3.7, -2.2, 0) becomes (3, -3, 0); negative values
			// move down.
			_offsetPos = new Vector3(Mathf.FloorToInt(value.x), Mathf.FloorToInt(value.y), Mathf.FloorToInt(value.z));

			ForceReposition();
		}
	}

	/// <summary>
	/// Hiding is immediate, while showing waits for the next reposition to finish. A null widget is
	/// ignored. A widget not added through AddWidgetsInOrder throws.
	/// </summary>
	public void SetWidgetActive(GameObject widget, bool active)
	{
		if (widget != null)
		{
			var foundInList = _widgets.IndexOf(widget);

			if (foundInList != -1)
			{
				if (!active)
				{
					if (_widgets[foundInList].activeSelf)
						_numActiveWidgets--;

					_widgets[foundInList].SetActive(active);

					// Removing the widget from the activating list stops a show request that was
					// still pending from turning it back on in RepositionsFinished.
					_deactivatingWidgets.Add(widget);

					if (_activatingWidgets.Contains(widget))
						_activatingWidgets.Remove(widget);
				}
				else
					_activatingWidgets.Add(widget);

				Reposition();
			}

			else
				throw new System.Exception(widget.name + " not managed by column");
		}
	}

	public float Padding
	{
		get
		{
			return _padding;
		}

		set
		{
			// Only a changed value triggers a layout pass.
			if (_padding != value)
			{
				_padding = value;

				Reposition();
			}
		}
	}

	/// <summary>
	/// Applies the same show and hide rules as SetWidgetActive to a batch, but defers layout to
	/// LateUpdate instead of repositioning per widget.
	/// </summary>
	public void SetWidgetsActive(List<GameObjectBoolCombo> widgets, bool dontAnimate = false)
	{
		if (widgets != null && widgets.Count > 0)
		{
			foreach (var widget in widgets)
			{
				var foundInList = _widgets.IndexOf(widget.GameObject);

				if (foundInList != -1)
				{
					if (!widget.Active)
					{
						if (_widgets[foundInList].activeSelf)
							_numActiveWidgets--;

						_widgets[foundInList].SetActive(widget.Active);
						_deactivatingWidgets.Add(widget.GameObject);

						if (_activatingWidgets.Contains(widget.GameObject))
							_activatingWidgets.Remove(widget.GameObject);
					}

					else
						_activatingWidgets.Add(widget.GameObject);
				}

				else
					throw new System.Exception(widget.GameObject.name + " not managed by column::" + gameObject.name);
			}

			_repositionNow = true;
		}
	}

	public void ClearWidgets(bool destroy = false)
	{
		if (_widgets != null && _widgets.Count > 0)
		{
			if (destroy)
			{
				foreach (var widget in _widgets)
					GameObject.Destroy(widget);
			}

			// The activating and deactivating lists are not touched here.
			_numActiveWidgets = 0;

			_widgets.Clear();
		}
	}

    private void InitIfRequired()
    {
        if (_widgets == null)
        {
            _widgets = new List<GameObject>();
            _activatingWidgets = new List<GameObject>();
            _deactivatingWidgets = new List<GameObject>();
        }
    }

	public void AddWidgetsInOrder(List<GameObject> widgets, bool resetWidgetTransforms = true)
	{
        InitIfRequired();

		if (widgets != null && widgets.Count > 0)
		{
			// Null entries are kept in the list but skipped by every loop that reads it.
			_widgets.AddRange(widgets);

			foreach (var widget in widgets)
			{
				if (widget != null)
				{
					if (widget.activeSelf)
						_numActiveWidgets++;

					var cascadeable = (ICascadeableActive)widget.GetComponent(typeof(ICascadeableActive));

					if (cascadeable != null)
						cascadeable.ParentContainer = this;

					// Reparenting with resetWidgetTransforms puts each child at the container's
					// origin, unscaled and unrotated, before layout places it.
					widget.transform.parent = transform;

					if (resetWidgetTransforms)
					{
						widget.transform.localScale = Vector3.one;
						widget.transform.localPosition = Vector3.zero;
						widget.transform.localRotation = Quaternion.identity;
					}
				}
			}

			// The first layout of newly added widgets always snaps into place without tweening.
			Reposition(true);
		}
	}

    /// <summary>
    /// Bounds are only measured correctly while active in the hierarchy. If this container is
    /// hidden, it is switched on and the request walks up through parent containers.
    /// </summary>
    public void CascadeActiveState()
    {
        _selfWasActiveInHeirarchy = gameObject.activeInHierarchy;

        if (!_selfWasActiveInHeirarchy)    // Make sure we're active in the hierarchy in order to reposition
        {
            _selfWasActive = gameObject.activeSelf;

            gameObject.SetActive(true);

            if (ParentContainer != null)
                ParentContainer.CascadeActiveState();
        }
    }

    /// <summary>
    /// Undoes CascadeActiveState, so it must follow it. It does nothing if the container was
    /// already active in the hierarchy.
    /// </summary>
    public void RestoreActiveState()
    {
        if (!_selfWasActiveInHeirarchy)
        {
            gameObject.SetActive(_selfWasActive);

            if (ParentContainer != null)
                ParentContainer.RestoreActiveState();
        }
    }

	/// <summary>
	/// Walks the children in list order along one axis, starting at the offset. Vertical layouts
	/// move downward: with offset 0, padding 5 and heights 40 and 20, the first child sits at y 0
	/// and the second at y -45. Reversed order runs the other way and shifts each child by its own
	/// size. Horizontally, a width of 30 puts the first child at x -30.
	/// </summary>
	private void Reposition(bool dontAnimate = false)
	{
		var posAlongs = 0f;

		if (_horizontal)
            posAlongs = _offsetPos.x;
		else
            posAlongs = _offsetPos.y;

		var num = _widgets.Count;

        CascadeActiveState();
		for (int i = 0, imax = num; i < imax; i++)
		{
			var go = _widgets[i];

			if (go == null)
				continue;

			// An activating widget is switched on only long enough to measure it, then returned to
			// its previous state.
			var isActivating = _activatingWidgets.Contains(go);

			var wasActive = go.activeSelf;

			if (go.activeSelf || isActivating)
			{
				if (isActivating)
					go.SetActive(true);

				// We must calculate the individual bounds of each row/column
				Transform t = go.transform;
                var panel = go.GetComponent<UIPanel>();
                // A clipped UIPanel is sized by its clip range and a DigitWidgetContainerBounds by
                // its stored rect. Anything else is sized by NGUI's measurement of its child
                // widgets.
                var bounds = panel != null && panel.clipping != UIDrawCall.Clipping.None ? new Bounds(new Vector3(panel.clipRange.x, panel.clipRange.y, 0f), new Vector3(panel.clipRange.z, panel.clipRange.w)) :
                    go.GetComponent<DigitWidgetContainerBounds>() != null ? new Bounds(new Vector3(go.GetComponent<DigitWidgetContainerBounds>().Extents.center.x, go.GetComponent<DigitWidgetContainerBounds>().Extents.center.y), new Vector3(go.GetComponent<DigitWidgetContainerBounds>().Extents.width, go.GetComponent<DigitWidgetContainerBounds>().Extents.height)) :
                    NGUIMath.CalculateRelativeWidgetBounds(t);

				
				if (isActivating)
					go.SetActive(wasActive);
				
				// Take scale into account
				var scale = t.localScale;

				bounds.min = Vector3.Scale(bounds.min, scale);
				bounds.max = Vector3.Scale(bounds.max, scale);

				var position = t.localPosition;
				// Encapsulating into a default Bounds, which is a zero-size box at the origin,
				// makes the size run from the widget's pivot to its far edge.
				var boundsCopy = new Bounds();
				boundsCopy.Encapsulate(bounds);

				int addMagnitude = 0;

				if (_horizontal)
				{
					position.x = posAlongs - (ReverseChildOrder ? boundsCopy.size.x : 0);

					if (!ChildrenOverlap)
					{
						// The step is floored so positions stay on whole pixels; 40.6 plus padding
						// 5 gives 45.
						addMagnitude = Mathf.FloorToInt(boundsCopy.size.x + _padding);
						posAlongs += ReverseChildOrder ? -addMagnitude : addMagnitude;
					}
				}

				else
				{
					position.y = posAlongs + (ReverseChildOrder ? boundsCopy.size.y : 0); 

					if (!ChildrenOverlap)
					{
						addMagnitude = Mathf.FloorToInt(boundsCopy.size.y + _padding);
						// ChildrenOverlap skips the advance, so every child shares the same start
						// position.
						posAlongs -= ReverseChildOrder ? -addMagnitude : addMagnitude;
					}
				}

				// Widgets still inactive after measuring, such as pending activations, snap to
				// their slot rather than tweening.
				if (go.activeSelf && AnimateReposition && !dontAnimate)
				{
					TweenPosition tw = go.GetComponent<TweenPosition>();
					
					if (tw == null)
					{
						tw = go.AddComponent<TweenPosition>();
						tw.tweenGroup = _ourTweenGroupIndex;
						tw.duration = _tweenTime;
					}

					tw.from = t.localPosition;
					tw.to = position;
				}

				else
					t.localPosition = position;
			}
		}

        RestoreActiveState();

		// The tween group plays only if something was shown or hidden and at least one child is
		// active. Otherwise completion runs at once.
		if (_tweenGroup != null && AnimateReposition && !dontAnimate
            && (_activatingWidgets.Count > 0 || _deactivatingWidgets.Count > 0) && _numActiveWidgets > 0)
        {
            _tweenGroup.Play(true);
		}
        else
        {    
            RepositionsFinished(null);
        }
	}

	/// <summary>
	/// Ends a reposition: queued widgets are activated and counted, both pending lists are emptied,
	/// then listeners are told. It is also wired as the tween group's finish callback.
	/// </summary>
	private void RepositionsFinished(MonoBehaviour tg)
	{
		foreach (var widget in _activatingWidgets)
		{
            if (!widget.activeSelf)
                _numActiveWidgets++;

			widget.SetActive(true);
		}

		_activatingWidgets.Clear();
		_deactivatingWidgets.Clear();

        if (onReposition != null)
            onReposition(gameObject);
	}

	private void Start()
	{
        // Falls back to the parent transform's container when AddWidgetsInOrder on a parent has
        // not already set it.
        if (ParentContainer == null)
            ParentContainer = (ICascadeableActive)transform.parent.GetComponent(typeof(ICascadeableActive));

		if (_tweenGroup != null)
			_tweenGroup.onFinished = RepositionsFinished;
	}

    void Awake()
    {
        // This index is written into the tween group's first slot and onto every TweenPosition
        // this container adds, so the two match.
        _ourTweenGroupIndex = nextAvailableTweenGroupIndex--;

        if (_tweenGroup != null && _tweenGroup.tweenGroupList.Count > 0)
            _tweenGroup.tweenGroupList[0] = _ourTweenGroupIndex;
    }

	private void LateUpdate()
	{
		if (_repositionNow)
		{
			_repositionNow = false;

			// Runs the reposition requested by SetWidgetsActive.
			ForceReposition(AnimateReposition);
		}
	}

	/// <summary>
	/// Pairs a managed child with the active state requested for it in SetWidgetsActive.
	/// </summary>
	public class GameObjectBoolCombo
	{
		public GameObject GameObject;
		public bool Active;

		public GameObjectBoolCombo(GameObject obj, bool active)
		{
			GameObject = obj;
			Active = active;
		}
	}
}
