/*
 * Shows a long data list through a fixed pool of reused widget objects, each bound to one entry
 * through its Index. Init measures one item and the clipping panel, sizes the pool and binds the
 * first entries. SetDataList and UpdateElement change the data. Each frame, Update turns the
 * draggable panel's movement into a clamped scroll distance and moves the container offset. When
 * an item leaves one edge, Update rebinds it to the next or previous entry and re-sorts the pool.
 * An optional scroll bar shows the position and can animate the list toward a chosen value.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using Belvevik.Shared.Utility;

public class DigitScrollList : MonoBehaviour
{
    public enum Direction
    {
        Horizontal,
        Vertical
    };

    /// <summary>
    /// Raised with this GameObject when scrolling reaches the first entry (onBeginScroll) or the
    /// last (onEndScroll) while moving toward it; Update holds the exact rule per direction.
    /// </summary>
    public UIEventListener.VoidDelegate onBeginScroll;
    public UIEventListener.VoidDelegate onEndScroll;
    public Direction ScrollDirection;

    [SerializeField]
    DigitWidgetContainer _digitContainer;
    [SerializeField]
    UIDraggablePanel _dragPanel;
    [SerializeField]
    UIScrollBar _scrollBar;
    [SerializeField]
    string _widgetName;
    [SerializeField]
    UnityEngine.BoxCollider _touchBoxCollider;
    [SerializeField]
    bool _initOnStart;

    /// <summary>
    /// The draggable panel's local position from the previous frame; Update subtracts it from the
    /// current one to get this frame's delta.
    /// </summary>
    private Vector3 _oldDragPosition = Vector3.zero;
    private Vector2 _panelSize;
    private Vector2 _widgetSize;
	/// <summary>
	/// Total content length (entry count times widget size) minus the viewport, per axis: 10
	/// entries 100 wide in a 400-wide panel give 600.
	/// </summary>
	private Vector3 maxSize;
    /// <summary>
    /// _offsetPostion is handed to the container each frame; _relativeOffsetPostion is the same
    /// value wrapped into the panel size and serves as the recycle threshold.
    /// </summary>
    public Vector3 _offsetPostion = Vector3.zero;
    public Vector3 _relativeOffsetPostion = Vector3.zero;
    /// <summary>
    /// Accumulated scroll distance: horizontally it is clamped from 0 down to -maxSize.x,
    /// vertically from 0 up to maxSize.y.
    /// </summary>
    public Vector3 dragPosition;

    /// <summary>
    /// contents and widgets are parallel lists: after ReOrderWidgets, contents[i] is the GameObject
    /// of widgets[i], both in on-screen order, which Update and ResizeData rely on when pairing
    /// them by index.
    /// </summary>
    private List<GameObject> contents = new List<GameObject>();
    private List<IDigitScrollWidget> widgets = new List<IDigitScrollWidget>();
    private List<object> dataList = new List<object>();

    /// <summary>
    /// scrollBarValue is the last value Update wrote to the bar, so the onChange handler can tell
    /// an outside change from its own write; scrollBarGoToValue is the target fraction while
    /// animatingForScrollBar is set.
    /// </summary>
    private float scrollBarSize = -1;
    private float scrollBarValue = -1;
    private float scrollBarGoToValue = -1;

    /// <summary>
    /// Set while the pool has more slots than entries to show, so the spare slots are hidden;
    /// ResizeData clears it once the data outgrows the viewport.
    /// </summary>
    private bool scrollLock = false;

    private bool animatingForScrollBar = false;

    private bool isWeb;

    /// <summary>
    /// widgetCount is the pool size; visibleWidgetCount is how many slots are bound to data, at
    /// most the entry count.
    /// </summary>
    public int visibleWidgetCount;
    public int widgetCount;

    /// <summary>
    /// scrollBarAlpha is the fade level shared by both bar sprites; lastTouched is the Time.time of
    /// the last frame with movement or a press.
    /// </summary>
    private float scrollBarAlpha;
    private float lastTouched = -1;

    public DigitWidgetContainer GetContainer()
    {
        return _digitContainer;
    }

    public UIDraggablePanel GetDraggablePanel()
    {
        return _dragPanel;
    }

    public UIPanel GetClippingPanel()
    {
        // The container's own panel, whose clipRange Init reads as the viewport size.
        return _digitContainer.gameObject.GetComponent<UIPanel>();
    }

    public BoxCollider GetTouchBoxCollider()
    {
        return _touchBoxCollider;
    }

    public UIScrollBar ScrollBar
    {
        get { return _scrollBar; }
        set { _scrollBar = value; }
    }

    public string WidgetName
    {
        get { return _widgetName; }
        set { _widgetName = value; }
    }

   	public List<GameObject> GetWidgetGameObjects()
   	{
   		return contents;
   	}
    
    /// <summary>
    /// Keeps the given list itself rather than a copy, then lets ResizeData relayout or rebind the
    /// pool for the new count.
    /// </summary>
    public void SetDataList(List<object> data)
    {
        dataList = data;
        ResizeData();
    }

    /// <summary>
    /// Writes the entry and refreshes every widget currently bound to that index; an index outside
    /// the list throws from the List indexer before any widget is touched.
    /// </summary>
    public void UpdateElement(object data, int index)
    {
        dataList[index] = data;
        foreach (var widget in widgets)
        {
            if (widget.Index == index)
            {
                widget.UpdateData(data);
            }
        }
    }

    /// <summary>
    /// Instantiates one pooled item from the prefab named WidgetName, which must carry an
    /// IDigitScrollWidget component. It appends the item to both parallel lists at the same
    /// position. Every UIDragPanelContents under it points at this list's draggable panel, so
    /// dragging an item scrolls the list. The item's name is its 1-based creation order.
    /// </summary>
    GameObject CreateItem()
    {
        GameObject go = Utilities.InstantiatePrefab(WidgetName);
        IDigitScrollWidget widget = go.GetComponent(typeof(IDigitScrollWidget)) as IDigitScrollWidget;
        widget.Init();


        widgets.Add(widget);
        contents.Add(go);

        UIDragPanelContents[] dragPanels = go.GetComponentsInChildren<UIDragPanelContents>();
        foreach (UIDragPanelContents dragPanel in dragPanels)
        {
            dragPanel.draggablePanel = _dragPanel;
        }

        go.name = contents.Count.ToString();
        return go;
    }

    /// <summary>
    /// Attaches or detaches each item and its children from the draggable panel; with false,
    /// dragging on items no longer scrolls the list.
    /// </summary>
    public void DragContentSetActive(bool active)
    {
        foreach (var item in contents)
        {
            UIDragPanelContents dragContents = item.GetComponent<UIDragPanelContents>();
            if (dragContents != null)
            {
                dragContents.draggablePanel = active ? _dragPanel : null;
            }
            UIDragPanelContents[] panels = item.GetComponentsInChildren<UIDragPanelContents>();
            if (panels != null && panels.Length > 0)
            {
                foreach (var subItem in panels)
                {
                    subItem.draggablePanel = active ? _dragPanel : null;
                }
            }
        }
    }
    
    public void ForceReposition()
    {
        // Rebuilds layout with as many pooled views counted as visible as the data can fill, then
        // rebinds views 0..total-1 to matching data indices.
        EnableScrollLock(widgetCount, Mathf.Min(widgetCount, dataList.Count));
        
        int total = Mathf.Min(widgetCount, dataList.Count); 
        for (int i = 0; i < total; i++)
        {
           widgets[i].Index = i - 1;
        }
    }
    
    /// <summary>
    /// Resets the list to its start and zeroes the scroll state and offsets. Slot 0 becomes an
    /// unbound lead slot. Slots 1..newCount are bound to entries 0..newCount-1 and shown; the rest
    /// are unbound and hidden. It always sets scrollLock, and callers clear it when they need to.
    /// </summary>
    private void EnableScrollLock(int prevCount, int newCount)
    {
        visibleWidgetCount = newCount;
        
        scrollLock = true;
        // Taking the panel's current position as the baseline means the next Update sees no
        // leftover delta from before the reset.
        _oldDragPosition = _dragPanel.transform.localPosition;
        _offsetPostion = Vector3.zero;
        _relativeOffsetPostion = Vector3.zero;
        dragPosition = Vector3.zero;
        
        for (int i = 0; i < widgetCount; i++)
        {
            // Tiny distinct positions whose x rises and y falls with i, so either sort in
            // ReOrderWidgets keeps the slots in list order.
            contents[i].transform.localPosition = new Vector3(i, -i, 0);
            
            if (i == 0)
            {
                widgets[i].Index = -1;
            }
            else if (i <= newCount)
            {
                widgets[i].Index = i - 1;
                widgets[i].SetData(dataList[i - 1]);
                contents[i].gameObject.SetActive(true);
            }
            else
            {
                widgets[i].Index = -1;
                contents[i].gameObject.SetActive(false);
            }
        }
        
        ReOrderWidgets();
		
		// Example: 10 entries 100 wide in a 400-wide panel give maxSize.x = 600.
		maxSize = (dataList.Count * new Vector3(_widgetSize.x, _widgetSize.y)) - new Vector3(_panelSize.x, _panelSize.y);
        
        // The start offset is one widget size, negative on x or positive on y, the same value Init
        // uses.
        if (ScrollDirection == Direction.Horizontal)
        {
            _offsetPostion = new Vector3(-_widgetSize.x, 0, 0);
        }
        else if (ScrollDirection == Direction.Vertical)
        {
            _offsetPostion = new Vector3(0, _widgetSize.y, 0);
        }
        
        _digitContainer.Offset = _offsetPostion;
    }

    /// <summary>
    /// Adapts the pool after the data list changes. It relayouts from the start when the entry
    /// count crosses the viewport capacity or drops below an index already shown. Otherwise it
    /// rebinds each attached widget in place.
    /// </summary>
    private void ResizeData()
    {
        
        
        // Highest entry index any widget is bound to, or -1 if none is.
        int maxIndex = -1;
        foreach (var item in widgets)
        {
            if (maxIndex < item.Index)
            {
                maxIndex = item.Index;
            }
        }
        
        if (scrollLock)
        {
            // Data grew past the shown slots, so the list is relaid with as many slots as both
            // allow. widgetCount - 2 is the number of items that fit the panel, since Init adds 2
            // spares. With a pool of 6, the list unlocks at 5 or more entries.
            if (visibleWidgetCount < dataList.Count)
            {
                int prevCount = visibleWidgetCount;
                int newCount = Mathf.Min(dataList.Count, widgetCount);
                EnableScrollLock(prevCount, newCount);
                
                if (dataList.Count > widgetCount - 2)
                {
                    scrollLock = false;
                }
                
                return;
            }                      
        }
        else if (dataList.Count < widgetCount - 2) 
        {
            // An unlocked list now has fewer entries than fill the panel, e.g. 3 with a pool of 6,
            // so it is relaid from the start, which locks it again.
            int prevCount = visibleWidgetCount;
            int newCount = Mathf.Min(dataList.Count, visibleWidgetCount);
            EnableScrollLock(prevCount, newCount);
            
            return;
        }
        
        //pseudo enableScrollLock
        bool inScrollLock = maxIndex >= dataList.Count;
        
        // A widget still bound past the new end of the data means the list shrank under the
        // current scroll position, so it is relaid from the start as above.
        if (inScrollLock)
        {
            int prevCount = visibleWidgetCount;
            int newCount = Mathf.Min(dataList.Count, widgetCount);
            EnableScrollLock(prevCount, newCount);

            if (dataList.Count > widgetCount - 2)
            {
                scrollLock = false;
            }
            return;
        }
        

        
        // Same span as in EnableScrollLock, refreshed for the new count.
        maxSize  = (dataList.Count * new Vector3(_widgetSize.x, _widgetSize.y)) - new Vector3(_panelSize.x, _panelSize.y);
        if (dataList.Count > 0)
        {
            for (int i = 0; i < widgets.Count; ++i)
            {
                IDigitScrollWidget widget = widgets[i];
                int index = widget.Index;
                
                if (index == -1) //currently not attached
                {
                   continue;
                }

                // Widgets at or before the first slot position keep their index and only get fresh
                // data; the others have their index clamped into 0..Count-1 before rebinding.
                if (contents[i].transform.localPosition.x <= _widgetSize.x && ScrollDirection == Direction.Horizontal)
                {
                    if (index > -1)
                    {
                        widget.SetData(dataList[index]);
                    }
                }
                else if (contents[i].transform.localPosition.y >= _widgetSize.y && ScrollDirection == Direction.Vertical)
                {
                    if (index > -1)
                    {
                        widget.SetData(dataList[index]);
                    }
                }
                else
                {
                    index = Utilities.Clamp(index, 0, dataList.Count - 1);
                    widget.Index = index;
                    if (index > -1)
                    {
                        widget.SetData(dataList[index]);
                    }
                }
            }
        }
    }

    void Start()
    {
        if (_initOnStart)
        {
            Init();
        }
    }
    
    /// <summary>
    /// Builds the pool from the current dataList. One item is created first and measured, and its
    /// size together with the container's clip size decides how many items the pool holds.
    /// </summary>
    public void Init()
    {
        _dragPanel.scale = new Vector3(2, 2, 0f);
        _digitContainer.Horizontal = ScrollDirection == Direction.Horizontal;

        GameObject go = CreateItem();
        UIPanel panel = go.GetComponent<UIPanel>();
        Transform trans = go.transform;
        Bounds bounds;

        // Item size comes from its own clip range if it clips, else from a
        // DigitWidgetContainerBounds component, else from NGUI's measured widget bounds.
        if (panel != null && panel.clipping != UIDrawCall.Clipping.None)
        {
            bounds = new Bounds(new Vector3(panel.clipRange.x, panel.clipRange.y), new Vector3(panel.clipRange.z, panel.clipRange.w));
        }
        else
        {
            DigitWidgetContainerBounds widgetContainerBounds = go.GetComponent<DigitWidgetContainerBounds>();
            if (widgetContainerBounds != null)
            {
                bounds = new Bounds(new Vector3(widgetContainerBounds.Extents.center.x, widgetContainerBounds.Extents.center.y), new Vector3(widgetContainerBounds.Extents.width, widgetContainerBounds.Extents.height));
            }
            else
            {
                bounds = NGUIMath.CalculateRelativeWidgetBounds(trans);
            }
        }
        _widgetSize = new Vector2(bounds.size.x, bounds.size.y);

        UIPanel panel2 = _digitContainer.GetComponent<UIPanel>();
        // clipRange z and w are the clip width and height, so bounds2 is the viewport.
        Bounds bounds2 = new Bounds(new Vector3(panel2.clipRange.x, panel2.clipRange.y), new Vector3(panel2.clipRange.z, panel2.clipRange.w));
        _panelSize = new Vector2(bounds2.size.x, bounds2.size.y);

        maxSize = (dataList.Count * bounds.size) - new Vector3(_panelSize.x, _panelSize.y);

        if (ScrollDirection == Direction.Horizontal)
        {
            // Enough items to cover the viewport plus two spares for recycling: a 400-wide panel
            // with 100-wide items gives 4 + 2 = 6.
            visibleWidgetCount = Mathf.CeilToInt(bounds2.size.x / bounds.size.x) + 2;
            _offsetPostion = new Vector3(-bounds.size.x, 0, 0);
        }
        else if (ScrollDirection == Direction.Vertical)
        {
            visibleWidgetCount = Mathf.CeilToInt(bounds2.size.y / bounds.size.y) + 2;
            _offsetPostion = new Vector3(0, bounds.size.y, 0);
        }

        // widgetCount keeps the pool size while visibleWidgetCount is cut to the data, e.g. 3
        // entries with a pool of 6 gives 3.
        widgetCount = visibleWidgetCount;
        visibleWidgetCount = Mathf.Min(dataList.Count, visibleWidgetCount);

        // One item already exists from measuring, so widgetCount - 1 more are created.
        for (int i = 0; i < widgetCount - 1; ++i)
        {
            CreateItem();
        }

        // Locked when the data cannot fill every slot; the slots past the data are hidden below.
        scrollLock = !(widgetCount == visibleWidgetCount);
        
        //check lock
        if (widgetCount != visibleWidgetCount)
        {
            for (int i = 0; i < widgetCount; i++)
            {
                if (i == 0)
                {
                    widgets[i].Index = -1;
                }
                else if (i <= visibleWidgetCount)
                {
                    widgets[i].Index = i - 1;
                    widgets[i].SetData(dataList[i - 1]);
                }
                else
                {
                    widgets[i].Index = -1;
                    contents[i].gameObject.SetActive(false);
                }
            }
        }
        else
        {
            // Data fills the pool, so slots 1..visibleWidgetCount-1 are bound to entries
            // 0..visibleWidgetCount-2.
            for (int i = 1; i < visibleWidgetCount; ++i)
            {
                widgets[i].Index = i - 1;
                widgets[i].SetData(dataList[i - 1]);
            }
        }

        _digitContainer.AddWidgetsInOrder(contents, true);
        _digitContainer.Offset = _offsetPostion;

        if (_scrollBar != null)
        {
            // Outside the web player the bar starts invisible and unclickable here; Update fades
            // it in while the list moves.
            isWeb = Application.isWebPlayer;
            if (!isWeb)
            {
                _scrollBar.foreground.alpha = 0;
                _scrollBar.background.alpha = 0;

                _scrollBar.foreground.collider.enabled = false;
                _scrollBar.background.collider.enabled = false;
            }

            // Update writes scrollBarValue to the bar each frame, which raises onChange with that
            // same value. Only a different value starts the animation toward it.
            _scrollBar.onChange += (UIScrollBar sb)=> 
            {
                if (scrollBarValue != sb.scrollValue)
                {
                    animatingForScrollBar = true;
                    scrollBarGoToValue = sb.scrollValue;
                }
            };
        }
    }

    /// <summary>
    /// Starts an animated scroll toward an entry by setting the bar target; only horizontal lists
    /// get a new target. Example: 10 entries, a 400-wide panel and 100-wide items give a
    /// denominator of 6. Index 5 then targets (5 - 1.5) / 6 ≈ 0.58, clamped to 0..1.
    /// </summary>
    public void ScrollTo(int index)
    {
        animatingForScrollBar = true;

        if (ScrollDirection == Direction.Horizontal)
        {
            scrollBarGoToValue = Mathf.Clamp01((index - 1.5f) / Mathf.Max(dataList.Count - _panelSize.x / _widgetSize.x, 1));
        }
    }

    /// <summary>
    /// Sorts contents into on-screen order (left to right, or top to bottom) and sorts widgets to
    /// match through each widget's GameObject. It then refills the container in that order.
    /// Recycling moves an item far past one end so this sort places it at that end.
    /// </summary>
    private void ReOrderWidgets()
   {
        if (ScrollDirection == Direction.Horizontal)
        {
            contents.Sort(delegate(GameObject x, GameObject y)
            {
                return x.transform.localPosition.x.CompareTo(y.transform.localPosition.x);
            });
        }
        
        if (ScrollDirection == Direction.Vertical)
        {
            contents.Sort(delegate(GameObject x, GameObject y)
            {
                return y.transform.localPosition.y.CompareTo(x.transform.localPosition.y);
            });
        }

        widgets.Sort(delegate(IDigitScrollWidget x, IDigitScrollWidget y)
        {
            return (contents.IndexOf(x.GameObject) - contents.IndexOf(y.GameObject));
        });
        
       _digitContainer.ClearWidgets(false);
       _digitContainer.AddWidgetsInOrder(contents, true);
   }

    /// <summary>
    /// Caps the per-frame move at half a widget on each axis: with 100-wide items diff.x stays
    /// within -50..50. The offset therefore crosses at most one slot boundary per frame, matching
    /// the single recycle per direction in Update.
    /// </summary>
    private void ClampDiff(ref Vector3 diff)
    {
        float clamp = 0.5f;
        if (diff.x > _widgetSize.x * clamp)
        {
            diff.x = _widgetSize.x * clamp;
        }
        if (diff.x < -_widgetSize.x * clamp)
        {
            diff.x = -_widgetSize.x * clamp;
        }
        if (diff.y > _widgetSize.y * clamp)
        {
            diff.y = _widgetSize.y * clamp;
        }
        if (diff.y < -_widgetSize.y * clamp)
        {
            diff.y = -_widgetSize.y * clamp;
        }
    }

    /// <summary>
    /// Each frame it takes the panel's movement as diff, or a synthetic step while animating to a
    /// bar value. It then fades the bar, accumulates and clamps the scroll distance, recycles an
    /// item that left an edge, and hands the new offset to the container.
    /// </summary>
    void Update()
    {
        Vector3 currentDragPosition = _dragPanel.transform.localPosition;
        Vector3 diff = currentDragPosition - _oldDragPosition;

        _oldDragPosition = currentDragPosition;

        // While animating, the drag delta is replaced by a step toward scrollBarGoToValue; with
        // maxSize zero on the scroll axis no step is made.
        if (animatingForScrollBar)
        {
            bool goingToSbPos = false;
            if (ScrollDirection == Direction.Horizontal)
            {
                if (Mathf.Abs(maxSize.x) > 0)
                {
                    goingToSbPos = true;
                }
            }
            else if (ScrollDirection == Direction.Vertical)
            {
                if (Mathf.Abs(maxSize.y) > 0)
                {
                    goingToSbPos = true;
                }
            }

            if (goingToSbPos)
            {
                float sbPos = 0f;
                float sbSize = 0f;
                if (ScrollDirection == Direction.Horizontal)
                {
                    sbPos = Mathf.Clamp01(-dragPosition.x / maxSize.x);
                    sbSize = Mathf.Abs(_widgetSize.x / maxSize.x);
                }
                else
                {
                    sbPos = Mathf.Clamp01(dragPosition.y / maxSize.y);
                    sbSize = Mathf.Abs(_widgetSize.y / maxSize.y);
                }

                float pDif = Mathf.Abs(sbPos - scrollBarGoToValue);

                // Scrolling forward makes dragPosition.x more negative, so being past the target
                // needs a positive horizontal step; vertically it is the opposite, hence the flip.
                float sign = sbPos > scrollBarGoToValue ? 1 : -1;
                sign *= ScrollDirection == Direction.Horizontal ? 1 : -1;

                diff = new Vector3(100, 100, 100) * sign * Utilities.LinearMap(pDif, sbSize * 2, 0f, 1f, 0.1f);
                diff *= ScrollDirection == Direction.Horizontal ? 1f : 0.5f;

                // Animation stops once this step, as a fraction of the span, covers the remaining
                // distance.
                float value = Mathf.Abs((diff.x / maxSize.x) + (diff.y / maxSize.y));
                if (value >= pDif)
                {
                    animatingForScrollBar = false;
                }
            }
        }

        if (!isWeb)
        {
            if (_scrollBar != null)
            {
                // The bar brightens at 3 per second while moving or pressed and for 0.2 s
                // afterwards, then fades at the same rate, so a full fade takes about a third of a
                // second.
                if (diff.sqrMagnitude > float.Epsilon || _dragPanel.pressed)
                {
                    lastTouched = Time.time;
                    scrollBarAlpha = Mathf.Clamp01(scrollBarAlpha + Time.deltaTime * 3f);
                }
                else
                {
                    if (lastTouched + 0.2f < Time.time)
                    {
                        scrollBarAlpha = Mathf.Clamp01(scrollBarAlpha - Time.deltaTime * 3);
                    }
                    else
                    {
                        scrollBarAlpha = Mathf.Clamp01(scrollBarAlpha + Time.deltaTime * 3f);
                    }
                }

                _scrollBar.foreground.alpha = scrollBarAlpha;
                _scrollBar.background.alpha = scrollBarAlpha;
            }
        }

        ClampDiff(ref diff);
        dragPosition += diff;

        if (ScrollDirection == Direction.Horizontal)
        {
            bool dragLeft = diff.x < 0;

            if (_scrollBar != null)
            {
                // Bar values are not written during an animation, so the running position does not
                // overwrite the target.
                if (!animatingForScrollBar)
                {
                    if (Mathf.Approximately(maxSize.x, 0))
                    {
                        _scrollBar.gameObject.SetActive(false);
                        scrollBarSize = 1;
                        scrollBarValue = 0;
                    }
                    else
                    {
                        _scrollBar.gameObject.SetActive(Mathf.Abs(_panelSize.x / maxSize.x) < 1);
                        scrollBarSize = Mathf.Abs(_panelSize.x / maxSize.x);
                        scrollBarValue = Mathf.Clamp01(-dragPosition.x / maxSize.x);
                    }
                    _scrollBar.scrollValue = scrollBarValue;
                    _scrollBar.barSize = scrollBarSize;
                }
            }

            // Clamp to the end: the overshoot is removed from diff so the offset stops at the
            // edge, and momentum is cleared. Example: maxSize.x 600, previous -590, diff -40 gives
            // -630 and over -30. The remaining diff is -10, so onEndScroll fires. A further push
            // leaves 0 and fires nothing.
            if (dragPosition.x < -maxSize.x)
            {
                Vector3 over = dragPosition + maxSize;
                dragPosition = -maxSize;
                diff -= over;
                _dragPanel.currentMomentum = Vector3.zero;

                if (!Mathf.Approximately(diff.x, 0))
                {
                    if (dragLeft)
                    {
                        if (onEndScroll != null)
                        {
                            onEndScroll(gameObject);
                        }
                    }
                }
            }
            if(dragPosition.x > 0)
            {   
                Vector3 over = dragPosition;
                dragPosition = Vector3.zero;
                diff -= over;
                _dragPanel.currentMomentum = Vector3.zero;

                if (!Mathf.Approximately(diff.x, 0))
                {
                    if (!dragLeft)
                    {
                        if (onBeginScroll != null)
                        {
                            onBeginScroll(gameObject);
                        }
                    }
                }
            }

            // Dragging right with the wrapped offset near the right edge and the last item past
            // the panel: that item is rebound to the entry before the first one (clamped at 0) and
            // moved far left so it sorts first. The offset then moves back one width to match.
            if (_relativeOffsetPostion.x > _panelSize.x - _widgetSize.x && diff.x > 0)
            {
                if (contents[contents.Count - 1].transform.localPosition.x > _panelSize.x)
                {
                    int indx = widgets[0].Index - 1;
                    indx = Utilities.Clamp(indx, 0, dataList.Count - 1);
                    widgets[widgets.Count - 1].Index = indx;
                    widgets[widgets.Count - 1].SetData(dataList[indx]);
                    contents[contents.Count - 1].transform.localPosition = new Vector3(-4000, 0, 0);
                    ReOrderWidgets();
                    _offsetPostion -= new Vector3(_widgetSize.x, 0, 0);
                }
            }

            // Dragging left: the first item is rebound to the entry after the last one (clamped at
            // Count-1) and moved far right so it sorts last. The offset then moves forward one
            // width.
            if (_relativeOffsetPostion.x < _panelSize.x - _widgetSize.x * 2 && diff.x < 0)
            {
                if (contents[0].transform.localPosition.x < _panelSize.x)
                {
                    int lastWidgetIndex = widgets[widgets.Count - 1].Index;

                    int indx = lastWidgetIndex + 1;
                    indx = Utilities.Clamp(indx, 0, dataList.Count - 1);
                    widgets[0].Index = indx;
                    widgets[0].SetData(dataList[indx]);
                    contents[0].transform.localPosition = new Vector3(4000, 0, 0);
                    ReOrderWidgets();
                    _offsetPostion += new Vector3(_widgetSize.x, 0, 0);
                }
            }
        }
        if (ScrollDirection == Direction.Vertical)
        {
            if (_scrollBar != null)
            {
                if (!animatingForScrollBar)
                {
                    // Bar size here is the viewport over the full content height, whereas the
                    // horizontal branch divides by maxSize.
                    float totalHeight = dataList.Count * _widgetSize.y;

                    if (totalHeight <= 0)
                    {
                        _scrollBar.gameObject.SetActive(false);
                        scrollBarSize = 1;
                    }
                    else
                    {
                        _scrollBar.gameObject.SetActive(Mathf.Abs(_panelSize.y / totalHeight) < 1);
                        scrollBarSize = Mathf.Abs(_panelSize.y / totalHeight);
                    }

                    if (maxSize.y <= 0)
                    {
                        scrollBarValue = 0;
                    }
                    else
                    {
                        scrollBarValue = Mathf.Clamp01(dragPosition.y / maxSize.y);
                    }

                    _scrollBar.scrollValue = scrollBarValue;
                    _scrollBar.barSize = scrollBarSize;
                }
            }

            bool dragUp = diff.y > 0;
            // Vertical clamping to 0..maxSize.y, with the same overshoot handling as horizontally,
            // runs only when there is vertical movement this frame.
            if (!Mathf.Approximately(diff.y, 0))
            {
                if (dragPosition.y > maxSize.y)
                {
                    Vector3 over = dragPosition - maxSize;
                    dragPosition = maxSize;
                    diff -= over;
                    _dragPanel.currentMomentum = Vector3.zero;

                    if (dragUp)
                    {
                        if (onEndScroll != null)
                        {
                            onEndScroll(gameObject);
                        }
                    }
                }
                if (dragPosition.y < 0)
                {   
                    Vector3 over = dragPosition;
                    dragPosition = Vector3.zero;
                    diff -= over;
                    _dragPanel.currentMomentum = Vector3.zero;

                    if (!dragUp)
                    {
                        if (onBeginScroll != null)
                        {
                            onBeginScroll(gameObject);
                        }
                    }
                }
            }

            // Dragging up with the first item above the top: it is rebound to the entry after the
            // last one and sent far down so it sorts last. The offset then moves back one height.
            if (_relativeOffsetPostion.y > _widgetSize.y && diff.y > 0)
            {
                if (contents[0].transform.localPosition.y > _widgetSize.y)
                {
                    int lastWidgetIndex = widgets[widgets.Count - 1].Index;
                    int indx = lastWidgetIndex + 1;
                    indx = Utilities.Clamp(indx, 0, dataList.Count - 1);
                    widgets[0].Index = indx;
                    widgets[0].SetData(dataList[indx]);
                    contents[0].transform.localPosition = new Vector3(0, -4000, 0);
                    ReOrderWidgets();
                    _offsetPostion -= new Vector3(0, _widgetSize.y, 0);
                }
            }

            // Dragging down with the last item below the panel: it is rebound to the entry before
            // the first one and sent far up so it sorts first. The offset then moves forward one
            // height.
            if (_relativeOffsetPostion.y < _widgetSize.y && diff.y < 0)
            {
                if (contents[contents.Count - 1].transform.localPosition.y < -_panelSize.y)
                {
                    int firstWidgetIndex = widgets[0].Index;

                    int indx = firstWidgetIndex - 1;
                    indx = Utilities.Clamp(indx, 0, dataList.Count - 1);
                    widgets[widgets.Count - 1].Index = indx;
                    widgets[widgets.Count - 1].SetData(dataList[indx]);

                    contents[contents.Count - 1].transform.localPosition = new Vector3(0, 4000, 0);
                    ReOrderWidgets();
                    _offsetPostion += new Vector3(0, _widgetSize.y, 0);
                }
            }
        }

        _offsetPostion += diff;
        // Mathf.Repeat wraps each axis into 0..panel size: offset.x -150 in a 400-wide panel gives
        // 250.
        _relativeOffsetPostion = new Vector3(Mathf.Repeat(_offsetPostion.x, _panelSize.x), Mathf.Repeat(_offsetPostion.y, _panelSize.y), 0);
        _digitContainer.Offset = _offsetPostion;
    }
   
   /// <summary>
   /// Lists the Index of every pooled widget in pool order, including -1 for unbound slots.
   /// </summary>
   public void GetVisibleIndices(List<int> indicesList)
   {
       indicesList.Clear();
       foreach (var widget in widgets)
       {
           indicesList.Add(widget.Index);
       }
   }
}
