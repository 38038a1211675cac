/*
 * Abstract base for a radial menu: a center icon with a ring of segments built from prebuilt
 * cached objects, whose ids and sprites come from subclasses. Appear and Dismiss play one tween
 * group forward or backward. They drive a small state machine: kDismissed to kAppearing, then
 * kAppearedNoSegmentSelected when the tween ends, kAppearedSegmentSelected on a segment press, and
 * kDismissing back to kDismissed. Each state change goes to registered listeners, including
 * RadialStateChanged, which hides the current popout and later destroys it on dismissal. SetupMenu
 * needs to run before the menu is shown, since the dismissing and appeared states iterate the
 * segments.
 */
using System;
using System.Collections.Generic;
using Belvevik;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Shared.UI.Widget.API;
using UnityEngine;
using Utilities = Belvevik.Shared.Utility.Utilities;

[RequireComponent(typeof(TweenGroup))]
public abstract class RadialMenu : MonoBehaviour, IRadialMenu
{
    [SerializeField]
    private GameObject[] _cachedSegments;
    public UISprite _centerIcon;
    public GameObject _segmentHolder;
    public string _appearClipName;
    public string _dismissClipName;
    private TweenGroup _tweenGroup;
    private AudioClip _dismissClip, _appearClip;
    /// <summary>
    /// Multicast delegate invoked after each SetState call that changes the state.
    /// </summary>
    private OnStateChanged _stateListener;

    protected List<RadialSegment> _segments;

    public List<RadialSegment> GetSegments()
    {
        return _segments;
    }

    public RadialSegment SelectedSegment
    {
        get { return _selectedSegment; }
    }

    public int SegmentCount()
    {
        if (null != _segments)
        {
            return _segments.Count;
        }
        else
        {
            return 0;
        }
    }

    public string MenuId
    {
        get { return _menuId; }
    }

    /// <summary>
    /// Numerator of the scale in CorrectZoom; it stays 0 until assigned.
    /// </summary>
    protected float _zoomMaxLimt;
    public bool _scaleWithZoom = true;
    /// <summary>
    /// Popout that dismissal hides; DestroyPopout clears it once it is destroyed.
    /// </summary>
    protected IShowable _currentPopout;
    protected abstract string[] GetSegmentIds();
    protected abstract string[] GetSegmentSprites();
    protected abstract void SegmentsLoaded(List<RadialSegment> segments );
    protected OnMenuPressed menuPressedHandler;

    protected OnRadialAppeared radialAppearedHandler;

    protected OnRadialDismissed radialDismissedHandler;

    private BoxCollider _centerIconBoxCollider;
    protected RadialSegment _selectedSegment;
    protected string _menuId;
    public RadialState _state;

    public RadialState GetState()
    {
        return _state;
    }

    public virtual IRadialFooter GetFooter()
    {
        return null;
    }

    /// <summary>
    /// The previous selection is re-enabled and unchecked first, so at most one segment is
    /// selected; the new one is checked and made non-interactive.
    /// </summary>
    public void SelectSegment(RadialSegment segment)
    {
        if (null != _selectedSegment)
        {
            _selectedSegment.InteractionEnabled = true;
            _selectedSegment.isChecked = false;
            _selectedSegment = null;
        }

        if (null != segment)
        {
            _state = RadialState.kAppearedSegmentSelected;
            _selectedSegment = segment;
            _selectedSegment.isChecked = true;
            _selectedSegment.InteractionEnabled = false;
        }
        else
        {
            // Passing null returns an appeared menu to the no-segment-selected state.
            if (_state == RadialState.kAppearedSegmentSelected)
            {
                _state = RadialState.kAppearedNoSegmentSelected;
            }
        }

    }

    public void SetState(RadialState state)
    {
        // The selected state needs a segment, so it can only be reached through SelectSegment.
        if (state == RadialState.kAppearedSegmentSelected)
        {
            throw new NotSupportedException(" Use set SelectedSegment instead");
        }
        // A repeated state returns before listeners run, so they hear each change once.
        if (_state == state)
        {
            return;
        }

        // handle all different type of states
        switch (state)
        {
            case RadialState.kAppearing:
                _segmentHolder.SetActive(true);
                break;
            case RadialState.kDismissing:
                _segmentHolder.SetActive(true);
                // Clearing the selection and disabling every segment keeps presses out during the
                // close animation; any _state change SelectSegment makes is overwritten below.
                SelectSegment(null);
                foreach (RadialSegment segment in _segments)
                {
                    segment.InteractionEnabled = false;
                }
                break;
            case RadialState.kAppearedNoSegmentSelected:
                _segmentHolder.SetActive(true);
                SelectSegment(null);
                foreach (RadialSegment segment in _segments)
                {
                    segment.InteractionEnabled = true;
                }
                break;
            case RadialState.kAppearedSegmentSelected:
                break;
            case RadialState.kDismissed:
                // Only the dismissed state hides the segment holder.
                _segmentHolder.SetActive(false);
                break;
        }

        _state = state;

        if (null != _stateListener)
        {
            _stateListener(_state);
        }
    }

    public void AddStateListener(OnStateChanged listener, bool preRemove = true)
    {
        if (preRemove)
        {
            // Removing first keeps a listener from being added twice; with preRemove false,
            // repeated calls stack and the listener runs once per registration.
            _stateListener -= listener;
        }
        _stateListener += listener;
    }

    public virtual void EnableInteraction(bool enable, bool showSpinner )
    {
    }

    private void InitAudioClips()
    {
        // make sure we aren't reloading
        if (_appearClip == null)
        {
            _appearClip = ClientSingleton.Instance.AssetBundleManager.LoadAsset(_appearClipName, typeof (AudioClip)) as AudioClip;
            _dismissClip = ClientSingleton.Instance.AssetBundleManager.LoadAsset(_dismissClipName, typeof (AudioClip)) as AudioClip;
        }
    }

    public virtual bool IsVisible()
    {
        var currentState = GetState();
        // Appearing already counts as visible, while dismissing and dismissed count as hidden.
        return currentState == RadialState.kAppearing ||
                    currentState == RadialState.kAppearedNoSegmentSelected ||
                    currentState == RadialState.kAppearedSegmentSelected;
    }

    protected virtual void Appeared()
    {
        SetState(RadialState.kAppearedNoSegmentSelected);
        if (null != radialAppearedHandler)
        {
            radialAppearedHandler();
        }
    }

    protected virtual void Dismissed()
    {
        SetState(RadialState.kDismissed);
        if (null != radialDismissedHandler)
        {
            radialDismissedHandler();
        }
    }

    public void DismissedAnimationFinished(MonoBehaviour tweenGroup)
    {
        Dismissed();
        RebuildBoxCollider();
    }

    public void AppearedAnimationFinished(MonoBehaviour tweenGroup)
    {
        Appeared();
        RebuildBoxCollider();
    }

    public void RebuildBoxCollider()
    {
        if (_centerIconBoxCollider == null)
        {
            _centerIconBoxCollider = GetComponent<BoxCollider>();
        }
        // Collider size is the icon's scale times its parent's, e.g. a parent scale of 2 and an
        // icon scale of 50 give 100 on that axis, with depth fixed at 1.
        Vector3 size = new Vector3(_centerIcon.transform.parent.localScale.x*_centerIcon.transform.localScale.x,
                                    _centerIcon.transform.parent.localScale.y*_centerIcon.transform.localScale.y, 1.0f);
        _centerIconBoxCollider.size = size;
    }

    public void AttachTweenGroupComponent()
    {
        if (_tweenGroup == null)
        {
            _tweenGroup = gameObject.GetComponent<TweenGroup>();
        }
    }

    public virtual void Appear()
    {
        // Only a fully dismissed menu can appear; calls made while appearing or dismissing are
        // ignored.
        if (_state == RadialState.kDismissed)
        {
            SetState(RadialState.kAppearing);
            InitAudioClips();
            if(null != _appearClip)
                ClientSingleton.Instance.AudioManager.PlaySound(_appearClip);
            AttachTweenGroupComponent();
            _tweenGroup.enabled = true;
            // Both finish handlers are removed first, so only the appear handler fires when the
            // forward tween ends.
            _tweenGroup.onFinished -= DismissedAnimationFinished;
            _tweenGroup.onFinished -= AppearedAnimationFinished;
            _tweenGroup.onFinished += AppearedAnimationFinished;
            _tweenGroup.Play(true);

            Vector3 tempLocalPosition = gameObject.transform.localPosition;
            // A shown menu sits at local z -20; Dismiss puts the position back at zero.
            tempLocalPosition.z = -20;
            gameObject.transform.localPosition = tempLocalPosition;
        }
    }

    public virtual void Dismiss()
    {
        // Only an appeared menu dismisses, so a call made during kAppearing is ignored.
        if (_state == RadialState.kAppearedNoSegmentSelected || _state == RadialState.kAppearedSegmentSelected)
        {
            // The object is reactivated so the reverse tween and its finish callback can run.
            if (!gameObject.activeSelf)
                gameObject.SetActive(true);
            SetState(RadialState.kDismissing);
            InitAudioClips();
            if(null != _dismissClip)
                ClientSingleton.Instance.AudioManager.PlaySound(_dismissClip);
            AttachTweenGroupComponent();
            _tweenGroup.enabled = true;
            _tweenGroup.onFinished -= AppearedAnimationFinished;
            _tweenGroup.onFinished -= DismissedAnimationFinished;
            _tweenGroup.onFinished += DismissedAnimationFinished;
            _tweenGroup.Play(false);
            //Reset local position
            gameObject.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Each slot uses the first RadialSegment under its cached object, inactive ones included; ids,
    /// sprites and the cache need at least count entries, and the same objects are reused across
    /// calls.
    /// </summary>
    protected RadialSegment[] CreateSegments(int count, string[] ids, string[] sprites)
    {
        RadialSegment[] createdSegments = new RadialSegment[count];

        for (int i = 0; i < count; i++)
        {
            GameObject cachedSegment = _cachedSegments[i];
            RadialSegment[] segmentContainers = cachedSegment.GetComponentsInChildren<RadialSegment>( true );
            RadialSegment segmentContainer = segmentContainers[0];
            segmentContainer.Setup(ids[i],
                                            i, sprites[i], false, _segmentHolder.transform, true, false);
            createdSegments[i] = segmentContainer;
        }

        return createdSegments;
    }

    protected void CorrectZoom(float sceneZoom)
    {
        if (_scaleWithZoom == true)
        {
            // Scale shrinks as zoom grows, e.g. a limit of 3 at zoom 1.5 gives 2.
            this.transform.localScale = new Vector3(_zoomMaxLimt / sceneZoom, _zoomMaxLimt / sceneZoom, 1);
        }
    }

    /// <summary>
    /// Registered by SetupMenu; closes the popout as soon as dismissal starts, not when it ends.
    /// </summary>
    protected virtual void  RadialStateChanged(RadialState state)
    {
        if (state == RadialState.kDismissing)
        {
            DismissCurrentPopout();
        }
    }

    protected virtual  void DismissCurrentPopout()
    {
        if (_currentPopout != null)
        {
            // Destruction waits for the hide callback, so the popout stays referenced until its
            // hide completes.
            _currentPopout.RegisterHideCompleteCallback(DestroyPopout, true);
            _currentPopout.Hide();
        }
    }

    protected void DestroyPopout(ShowableWidget popout)
    {
        bool wasCurrent = false;
        // Compared before Destroy, so the check sees the reference as it was.
        if (popout == _currentPopout)
        {
            wasCurrent = true;
        }

        if (popout != null)
        {
            Destroy(popout.gameObject);
        }

        // If the popout was the current one reset the state to no current pop out.
        if (wasCurrent)
        {
            // Only the current popout clears the selection; destroying any other leaves the menu
            // state alone.
            SelectSegment(null);
            _currentPopout = null;
        }

    }

    public void NotImplementedCallBack(Alert.Action action)
    {
        SelectSegment(null);
    }

    /// <summary>
    /// Each of these handlers closes the popout, clears the selection and shows a confirm-only
    /// alert.
    /// </summary>
    protected void NotImplemented(RadialSegment segment)
    {
        DismissCurrentPopout();
        SelectSegment(null);

        Utilities.ShowAlert(Alert.AlertType.confirmOnly, "Feature Unfinished", "Coming Soon!", 0);
    }

    protected void CannotAttackLevelRange(RadialSegment segment)
    {
        DismissCurrentPopout();
        SelectSegment(null);

        Utilities.ShowAlert(Alert.AlertType.confirmOnly, Belvevik.Shared.Utility.Locale.L10NUtils.Localize("map_cannot_attack"), Belvevik.Shared.Utility.Locale.L10NUtils.Localize("map_level_out_of_range"), 0);
    }

    protected void CannotPVPAttack(RadialSegment segment)
    {
        DismissCurrentPopout();
        SelectSegment(null);

        // The minimum PVP level is localized once and passed as both format arguments.
        string levelString = Belvevik.Shared.Utility.Locale.L10NUtils.LocalizeNumber(ServerConfig.StaticModel.Config.PvpConfig.MinPvpLevel);

        Utilities.ShowAlert(Alert.AlertType.confirmOnly, Belvevik.Shared.Utility.Locale.L10NUtils.Localize("map_cannot_attack"), string.Format(Belvevik.Shared.Utility.Locale.L10NUtils.Localize("popup_cannot_attack_beginner"), levelString, levelString), 0);
    }

    protected void CannotAttackOutOfDistanceRange(RadialSegment segment)
    {
        DismissCurrentPopout();
        SelectSegment(null);

        Utilities.ShowAlert(Alert.AlertType.confirmOnly, Belvevik.Shared.Utility.Locale.L10NUtils.Localize("map_cannot_attack"), Belvevik.Shared.Utility.Locale.L10NUtils.Localize("map_distance_out_of_range"), 0);
    }

    protected void CannotAttackShielded(RadialSegment segment)
    {
        DismissCurrentPopout();
        SelectSegment(null);

        Utilities.ShowAlert(Alert.AlertType.confirmOnly, Belvevik.Shared.Utility.Locale.L10NUtils.Localize("map_cannot_attack"), Belvevik.Shared.Utility.Locale.L10NUtils.Localize("map_shieled"), 0);
    }

    public void SetMenuPressedHandler(OnMenuPressed handler)
    {
        this.menuPressedHandler = handler;
    }

    protected virtual void OnMouseUpAsButton()
    {
        if (null != this.menuPressedHandler)
        {
            this.menuPressedHandler();
        }
    }

    protected void PopoutFinished(ShowableWidget widget)
    {
        DestroyPopout(widget);
    }

    public virtual void SetupMenu(string menuId, string centerIconSpriteName)
    {
        _menuId = menuId;

        string[] segmentIds = GetSegmentIds();

        // Segments are rebuilt only when missing or when the id count changed; otherwise the
        // existing ones are reused without another Setup.
        if (_segments == null || _segments.Count != segmentIds.Length)
        {
            string[] segmentSprites = GetSegmentSprites();
            RadialSegment[] _createdSegments = CreateSegments(segmentIds.Length, segmentIds, segmentSprites);
            _segments = new List<RadialSegment>(_createdSegments);

        }

        foreach (RadialSegment segment in _segments)
        {
            // Removing and then adding keeps one SelectSegment handler per segment across repeated
            // SetupMenu calls.
            segment.pressedOn -= SelectSegment;
            segment.pressedOn += SelectSegment;
        }

        SegmentsLoaded(_segments);

        // The default preRemove keeps RadialStateChanged from being registered twice.
        AddStateListener(RadialStateChanged);
    }

    public void SetRadialAppearedHandler(OnRadialAppeared handler)
    {
        radialAppearedHandler = handler;
    }

    public void SetRadialDismissedHandler(OnRadialDismissed handler)
    {
        radialDismissedHandler = handler;
    }

    public void DismissPopout()
    {
        DismissCurrentPopout();
    }

    public bool IsPopoutActive()
    {
        // A popout that exists but is not Shown counts as inactive.
        if (_currentPopout != null && _currentPopout.Shown)
        {
            return true;
        }

        return false;
    }


}
