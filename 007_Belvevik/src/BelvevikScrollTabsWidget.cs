/*
 * Builds a horizontal, draggable strip of radio-button tabs and can scroll it toward a clicked
 * tab. Init instantiates one tab prefab per BelvevikTabData into a container row under the drag
 * panel, with padding widgets between tabs. It then sizes the clip range, divider and touch
 * collider to the required width. Tab clicks raise onTabWidgetClick with the tab's id. With
 * auto-scroll on and a movable panel, Update slides the panel along an animation curve until the
 * tab reaches a target x, the panel hits a bound, or the user drags. Delayed container repositions
 * after Init and on enable settle the layout.
 */
using System.Collections.Generic;
using UnityEngine;
using Utilities = Belvevik.Shared.Utility.Utilities;
using Belvevik.Lumberjack;

public class BelvevikScrollTabsWidget : MonoBehaviour
{
	[SerializeField] 
	private float _tabHeight = 50f;
	
	[SerializeField] 
	private float _startEndPaddingWidth = 30f;
	
	[SerializeField]
	private float _tabPaddingWidth = 5f;
	
	[SerializeField]
	private UIPanel _panel;
	
	[SerializeField]
	private UIDraggablePanel _dragPanel;
	
	[SerializeField]
	private UISprite _divider;
	
	[SerializeField]
	private UnityEngine.GameObject _touch;
	
	[SerializeField]
	private float _maxTabWidth = 150f;
	
	[SerializeField]
	private float _minTabWidth = 100f;
	
	[SerializeField]
	private string _tabResourceId = "BelvevikTabWidget";
	
	[SerializeField]
	private UIFont _tabFont;
	
	[SerializeField]
	private bool _centerTabs = false;
	
	[SerializeField]
	private bool _clipToFitTab = true;

	[SerializeField]
	private AnimationCurve _autoScrollCurve;
	
	[SerializeField]
	private bool _autoScrollEnabled = false;
	
	/// <summary>
	/// Parallel lists with one entry per tab in display order, filled together by Init. _widgets
	/// also holds the padding objects between tabs, so its indices do not match the other lists.
	/// </summary>
	private List<RadioButton> _radioButtonArr;
	private List<UIEventListener> _tabButtonEventArr;
	private List<BelvevikTabWidget> _tabButtonArr;
	private DigitWidgetContainer _widgetContainer;
	/// <summary>
	/// Kept so that UpdateTabs can rebuild with the same width when the tab count changes.
	/// </summary>
	private float _requiredWidth;

	/// <summary>
	/// Scroll speed in units per second at a curve value of 1. _rightToLeftScaler multiplies it
	/// during an end-to-beginning scroll, and StopAutoScroll divides it back out.
	/// </summary>
	private float _scrollAmount = 600;
	private float _rightToLeftScaler = 1.2f;
	
	private List<GameObject> _widgets;

	public delegate void OnTabWidgetClick(GameObject go, string id);
	public OnTabWidgetClick onTabWidgetClick;

	public int SelectedIndex
	{
		get
		{
			for(int i=0; i<_radioButtonArr.Count; i++)
			{
				if(true == _radioButtonArr[i].isChecked)
				{
					return i;
				}
			}
			return -1;
		}
		
		set
		{
			for(int i=0; i<_radioButtonArr.Count; i++)
			{
				// Checks only the tab at value; any value outside the range unchecks every tab.
				_radioButtonArr[i].isChecked = i == value;
			}
		}
	}

	public BelvevikTabData SelectedTabData
	{
		get
		{
			// Requires a checked tab: when none is checked, SelectedIndex is -1 and the list
			// indexer throws.
			return _radioButtonArr[SelectedIndex].gameObject.GetComponent<BelvevikTabWidget>().Data;			
		}
	}
	
	public UIFont TabFont
	{
		get
		{
			return _tabFont;
		}
		
		set
		{
			_tabFont = value;
		}
	}
	
	private void Awake()
	{
		// The row is created under the drag panel so it moves when the panel is dragged or
		// auto-scrolled; it lays out horizontally without animation.
		_widgetContainer = Utilities.InstantiatePrefab("BelvevikWidgetRow", _dragPanel.gameObject).GetComponent<DigitWidgetContainer>();
		_widgetContainer.AnimateReposition = false;
		_widgetContainer.Horizontal = true;
		
		_radioButtonArr = new List<RadioButton>();
		_tabButtonEventArr = new List<UIEventListener>();
		_tabButtonArr = new List<BelvevikTabWidget>();
		_widgets = new List<GameObject>();

		// Removing before adding keeps a single subscription if Awake runs again. A drag on the
		// panel cancels any auto-scroll.
		UIEventListener.Get(_dragPanel.gameObject).onDrag -= OnUserDragEvent;
		UIEventListener.Get(_dragPanel.gameObject).onDrag += OnUserDragEvent;

		UpdateTabHeightWidgets();
		Invoke("ResetPositionDelayed", 0.25f);
	}
	
	private void ResetPositionDelayed()
	{
		_dragPanel.ResetPosition();
	}

	private void UpdateTabHeightWidgets()
	{
		Vector3 pos = _divider.transform.localPosition;
		// Puts the divider at the bottom of the tab band: with a tab height of 50 and a 2 pixel
		// divider, its y is -49.
		_divider.transform.localPosition = new Vector3(pos.x, -_tabHeight + _divider.height-1, pos.z);
		
		pos = _widgetContainer.gameObject.transform.localPosition;
		_widgetContainer.gameObject.transform.localPosition = new Vector3(pos.x, -_tabHeight * 0.5f, pos.z); 
	}
	
	private void RegisterTabClicks()
	{
		for (int i=0; i<_tabButtonEventArr.Count; i++)
		{
            _tabButtonEventArr[i].onClick -= OnTabClick;
            _tabButtonEventArr[i].onClick += OnTabClick;
		}
	}
	
	private GameObject AddPadding(float paddingWidth)
	{
		PaddingWidget padding = Utilities.InstantiatePrefab("PaddingWidget", _widgetContainer.gameObject).GetComponent<PaddingWidget>();
		
		padding.PaddingWidthHeight = new Vector2(paddingWidth, _tabHeight);
		return padding.gameObject;
	}
	
	#region public API
	public bool CenterTabs
	{
		get
		{
			return _centerTabs;
		}
		
		set
		{
			_centerTabs = value;
		}
	}
	
	public float StartEndPadding
	{
		get
		{
			return _startEndPaddingWidth;
		}
		
		set
		{
			_startEndPaddingWidth = value;
		}
	}
	
	public float TabPadding
	{
		get
		{
			return _tabPaddingWidth;
		}
		
		set
		{
			_tabPaddingWidth = value;
		}
	}
	
	public float TabHeight
	{
		get
		{
			return _tabHeight;
		}
		
		set
		{
			_tabHeight = value;
			
			UpdateTabHeightWidgets();
		}
	}
	
	public float MaxTabWidth
	{
		get
		{
			return _maxTabWidth;
		}
		
		set
		{
			_maxTabWidth = value;
		}
	}
	
	public float MinTabWidth
	{
		get
		{
			return _minTabWidth;
		}
		
		set
		{
			_minTabWidth = value;
		}
	}
	
	public string TabResourceId
	{
		get
		{
			return _tabResourceId;
		}
		
		set
		{
			_tabResourceId = value;
		}
	}
	
	public bool DraggingEnabled
	{
		get
		{
			return _dragPanel.enabled;
		}
		
		set
		{
			_dragPanel.enabled = value;
		}
	}
	
	public bool ClipToFitTab
	{
		get
		{
			return _clipToFitTab;
		}
		
		set
		{
			_clipToFitTab = value;
		}
	}

	public bool AutoScrollEnabled
	{
		get
		{
			return _autoScrollEnabled;
		}
		
		set
		{
			_autoScrollEnabled = value;
		}
	}

	public void Init(BelvevikTabData[] tabDataArr, float requiredWidth)
	{
		// Everything is cleared before the empty check, so an empty array leaves an empty strip
		// and keeps the previous width, clip range and collider.
		_widgetContainer.ClearWidgets(true);
		_tabButtonEventArr.Clear();
		_radioButtonArr.Clear();
		_tabButtonArr.Clear();
		_widgets.Clear();
		
		if(0 == tabDataArr.Length)
		{
			return;
		}
		
		_requiredWidth = requiredWidth;
		
		_tabButtonEventArr.Capacity = tabDataArr.Length;
		_radioButtonArr.Capacity = tabDataArr.Length;
		_tabButtonArr.Capacity = tabDataArr.Length;
		_widgets.Capacity = tabDataArr.Length;
		
		// Negative paddings are clamped to zero, which also switches off the start offset and the
		// spacers below.
		_startEndPaddingWidth = Mathf.Max(0, _startEndPaddingWidth);
		_tabPaddingWidth = Mathf.Max(0, _tabPaddingWidth);
		
		UpdateTabHeightWidgets();
		
		float localX = 0;
		if(_startEndPaddingWidth > 0)
		{
			localX += _startEndPaddingWidth;
		}
		
		Vector3 pos = _dragPanel.transform.localPosition;
		_dragPanel.transform.localPosition = new Vector3(localX, _tabHeight * 0.5f, pos.z);
		
		float tabCumulativeWidth = 0;
		
		for(int i=0; i<tabDataArr.Length; i++)
		{
			BelvevikTabWidget tabWidget = Utilities.InstantiatePrefab(_tabResourceId, _widgetContainer.gameObject).GetComponent<BelvevikTabWidget>();
			
			// Min and max width are set before Font and Data, because those setters size the tab
			// to its text and clamp with these limits; that sizing replaces the 50 width.
			tabWidget.MinWidth = _minTabWidth;
			tabWidget.MaxWidth = _maxTabWidth;
			tabWidget.Dimensions = new Vector2(50, _tabHeight);
			tabWidget.Font = _tabFont;
			tabWidget.Data = tabDataArr[i];
			tabWidget.TabRoot = _widgetContainer.transform;
			tabWidget.GetDragContents().draggablePanel = _dragPanel;

			_tabButtonEventArr.Add(tabWidget.EventListener);
			_radioButtonArr.Add(tabWidget.RadioButton);
			_tabButtonArr.Add(tabWidget);

			// Dimensions reports the sprite width, which is the clamped label width plus twice the
			// text padding: a 120 label with padding 5 counts as 130.
			float tW = tabWidget.Dimensions.x;
			localX += tW;
			tabCumulativeWidth += tW;

			UIEventListener.Get(tabWidget.gameObject).onDrag -= OnUserDragEvent;	
			UIEventListener.Get(tabWidget.gameObject).onDrag += OnUserDragEvent;
			
			tabWidget.onChangeSize -= OnTabSizeChange;
			tabWidget.onChangeSize += OnTabSizeChange;

			_widgets.Add(tabWidget.gameObject);
			
			if(_tabPaddingWidth > 0 && i != (tabDataArr.Length-1))
			{
				_widgets.Add(AddPadding(_tabPaddingWidth));
				localX += _tabPaddingWidth;
				tabCumulativeWidth += _tabPaddingWidth;
			}
		}
		
		// The clip width excludes both start paddings: a required width of 400 with padding 30
		// gives 340, centered at x 170.
		float viewableWidth = _requiredWidth - (StartEndPadding * 2);
		
		if(ClipToFitTab)
		{
			// Clipping to the tab band uses the band's height; otherwise the clip is twice as tall
			// and centered half a tab higher.
			_panel.clipRange = new Vector4(viewableWidth * 0.5f, -_tabHeight, viewableWidth, _tabHeight);
		}
		else
		{
			_panel.clipRange = new Vector4(viewableWidth * 0.5f, -_tabHeight * 0.5f, viewableWidth, _tabHeight*2);
		}
		
		_dragPanel.ResetPosition();
		
		if(_startEndPaddingWidth > 0)
		{
			localX += _startEndPaddingWidth;
		}
		
		// Centering applies only when the tabs fit: with panel x 30, clip width 340 and tabs
		// totalling 235, the panel moves to 30 + 170 - 117.5 = 82.5.
		if(_centerTabs && tabCumulativeWidth < requiredWidth - StartEndPadding * 2)
		{
			Vector3 draggablePos = _dragPanel.transform.localPosition;
			float dragWidth = (requiredWidth - StartEndPadding * 2);
			float startX = draggablePos.x + (dragWidth * 0.5f);

			_dragPanel.transform.localPosition = new Vector3(startX - tabCumulativeWidth *0.5f, draggablePos.y, draggablePos.z);
		}
		
		_widgetContainer.AddWidgetsInOrder(_widgets, true);

		Invoke("DelayedContainerReposition", 0.25f);
		RegisterTabClicks();

		_divider.width = (int) Utilities.Round(_requiredWidth);
		
		BoxCollider boxCollider = _touch.GetComponent<BoxCollider>();
		boxCollider.size = new Vector3(_requiredWidth, _tabHeight, 0);
		boxCollider.center = new Vector3(_requiredWidth * 0.5f, -_tabHeight * 0.5f, 0);

		
		if(ClipToFitTab)
		{
			_panel.clipRange = new Vector4(_panel.clipRange.x, -_tabHeight, _panel.clipRange.z, _panel.clipRange.w);
		}
		else
		{
			_panel.clipRange = new Vector4(_panel.clipRange.x, -_tabHeight * 0.5f, _panel.clipRange.z, _panel.clipRange.w);
		}
	}
	
	// This needs to happen every time you enable and disable the panel.
	private void OnEnable()
	{
		Invoke("DelayedContainerReposition", 0.01f);
	}

	private void DelayedContainerReposition()
	{
		_widgetContainer.ForceReposition(true);
		CalcCenterOnData();
	}

	// This occurs when the tab label is reassigned which triggers the OnUpdate in the behavior.
	private void OnTabSizeChange(GameObject go)
	{
		// Re-adding the widgets in order lays the row out again with the tab's new width.
		_widgetContainer.AddWidgetsInOrder(_widgets, true);
	}	
	
	public void UpdateTabs(BelvevikTabData[] tabDataArr)
	{
		// A different tab count rebuilds the whole strip. The same count only swaps data, and each
		// label change resizes its tab through onChangeSize.
		if (tabDataArr.Length != _radioButtonArr.Count)
		{
			Init(tabDataArr, _requiredWidth);
			return;
		}

		for (int i=0; i<_tabButtonArr.Count; i++)
		{
			_tabButtonArr[i].Data = tabDataArr[i];
		}
	}
	
	public void UpdateTab(BelvevikTabData data, int index)
	{
		_tabButtonArr[index].Data = data;
	}

    #region private API
    private void OnTabClick(GameObject go)
    {
        // No callback is raised for a tab without an id, but auto-scroll still runs.
        if ( go != null && onTabWidgetClick != null && go.GetComponent<BelvevikTabWidget>() != null)
        {
            BelvevikTabData data = go.GetComponent<BelvevikTabWidget>().Data;
            string id = data.id;
            if (!string.IsNullOrEmpty(id))
            {
                onTabWidgetClick(go, id);
            }
        }

        if ( go != null && AutoScrollEnabled && CanDrag())
        {
            CenterOverTab(go);
        }
    }

    private bool CanDrag()
	{
		return _dragPanel.shouldMove;
	}
	
	private void CalcCenterOnData()
	{
		CalculateTargetX();
	}
	
	private void CalculateTargetX()
	{
		Vector4 clipRegion = _dragPanel.GetComponent<UIPanel>().clipRange;
		// we need to put the width in to center the tab on it
		float zPos = _dragPanel.transform.localPosition.z;
		// The target x sits inside the clip region: with clip center 170, max tab width 150 and
		// start padding 30, it is 170 - 75 + 60 - 75 = 80, then converted to world space.
		Vector3 centerPos = new Vector3(clipRegion.x - _maxTabWidth * 0.5f + _startEndPaddingWidth * 2.0f - _maxTabWidth * 0.5f, clipRegion.y, zPos);	
		Vector3 worldCenterPos = _dragPanel.transform.TransformPoint(centerPos);
		_centerDragPanelWorldX = worldCenterPos.x;
		
		// Left edge of the clip region, e.g. 170 - 340 / 2 = 0, used as the target for an
		// end-to-beginning scroll.
		Vector3 leftPos = new Vector3(clipRegion.x - clipRegion.z*0.5f, clipRegion.y, zPos);
		Vector3 worldPosLeft = _dragPanel.transform.TransformPoint(leftPos);
		_leftDragPanelWorldX = worldPosLeft.x;

		_targetWorldX = _centerDragPanelWorldX;
	}
	
	private float GetDragPanelWorldX()
	{
		return GetWorldX(_dragPanel.transform);
	}
	
	private float GetWorldX(Transform t)
	{
		return t.position.x;
	}
	
	private float _leftDragPanelWorldX;
	private float _centerDragPanelWorldX;
	private float _targetWorldX;
	private GameObject _currAutoCenterObj;
	private float _startScrollTime = 0;

	private void CenterOverTab(GameObject go)
	{
		// Every tab scrolls to the same target; Update follows the clicked tab's world x until it
		// gets there.
		_targetWorldX = _centerDragPanelWorldX;
		
		_currAutoCenterObj = go;
		
		StartAutoScroll();
	}

	private void Update()
	{
		if((_currAutoCenterObj == null) || (_dragPanel == null))
			return;

		if(_isScrolling)
		{
			float devX = GetWorldX(_currAutoCenterObj.transform);
			bool moveRight = devX < _targetWorldX;
			float delta = devX-_targetWorldX;
			float deltaMag = Mathf.Abs(delta);

			const float minMoveAmt = 0.1f;

			if(deltaMag > minMoveAmt)
			{
				// Step size is speed times frame time times the curve value: 600 * 0.016 * 1 = 9.6
				// units; with only 5 remaining, the tab moves 5 and the scroll ends.
				float calcedAmount = _scrollAmount * Time.deltaTime * CalcCurveScaler();		
				// Never moves more than the remaining distance, so when the step is larger the tab
				// jumps exactly onto the target and scrolling stops.
				float distToMove = Mathf.Min(deltaMag, calcedAmount);
				
				bool willOvershoot = distToMove != calcedAmount;

				distToMove *= moveRight ? 1 : -1;

				_dragPanel.MoveRelative(new Vector3(distToMove, 0, 0));
				
				// force it within bounds without triggering any momentum or spring effects
				bool overshootsBounds = _dragPanel.RestrictWithinBounds( true );
				
				// Until some frame stays within bounds, hitting a bound does not stop the scroll;
				// the flag is cleared at that frame and not set again.
				if(overshootsBounds)
				{
					// do not stop on the first update
					if(false == _ignoreRestrictFirstTime)
					{
						StopAutoScroll();
					}
				}
				else
				{
					_ignoreRestrictFirstTime = false;
					_dragPanel.DisableSpring();
				}
				
				if(willOvershoot)
				{
					StopAutoScroll();
				}
			}
			else
			{
				StopAutoScroll();
			}
		}
	}

	private void OnUserDragEvent(GameObject go, Vector2 offset)
	{
		if(_isScrolling)
		{
			StopAutoScroll();
		}
	}

	private float CalcCurveScaler()
	{		
		// Mathf.Repeat wraps the negative elapsed time into the range 0 to 1, so the curve is read
		// backwards from 1 and wraps every second: 0.25 s after the start it samples 0.75.
		return _autoScrollCurve.Evaluate(Mathf.Repeat(_startScrollTime-Time.time, 1));
	}
	
	// private prop, we dont want any external component screwing with it
	private bool _isScrollingRightToLeft = false;
	
	private bool _ignoreRestrictFirstTime = true;
	
	private bool _isScrolling = false;
	private void StartAutoScroll()
	{
		_isScrolling = true;		
		_startScrollTime = Time.time;
	}
	
	private void StopAutoScroll()
	{
		_isScrolling = false;
		
		_currAutoCenterObj = null;
		
		_startScrollTime = 0;
		
		// Only an end-to-beginning scroll changed the speed, so only that case divides the scaler
		// back out and resets the panel position.
		if(_isScrollingRightToLeft)
		{
			_isScrollingRightToLeft = false;
			
			// undo the auto alteration
			_scrollAmount /= _rightToLeftScaler;
			
			
			_dragPanel.ResetPosition();
		}
	}
	
	private void ScrollEndToBeginning()
	{
		if(_widgets.Count > 0)
		{
			_isScrollingRightToLeft = true;
			
			_scrollAmount *= _rightToLeftScaler;
			
			// Jumps the panel to its far end, then sets the reset anchor back to the start so that
			// later ResetPosition calls return there. The first widget is then followed to the
			// clip's left edge.
			_dragPanel.relativePositionOnReset = new Vector2(1,0);
			_dragPanel.ResetPosition();
			_dragPanel.relativePositionOnReset = new Vector2(0,0);
			
			_targetWorldX = _leftDragPanelWorldX;

			_currAutoCenterObj = _widgets[0];
			
			StartAutoScroll();
		}
	}
	#endregion
	#endregion
}
