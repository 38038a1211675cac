/*
 * Builds a scrollable table: Init instantiates a vertical DigitScrollList under this object, gives
 * it the row prefab name, and sizes the bounds, background frame, clipping panel and touch
 * collider to one width and height. Init has to run before SetDimensions, which reads the scroll
 * list that Init creates.
 */
using UnityEngine;
using Belvevik.Shared.Utility;

public class LeaderboardTable : MonoBehaviour
{
    private static readonly string TOP_THREE_FRAME_SPRITENAME = "panel_inset_heavyBorder_4px";
    private static readonly string NORMAL_SPRITENAME = "panel_inset_rightAngle_lightBorder_4px";

    public enum BackgroundType
    {
        TOP_THREE_FRAME = 0,
        NORMAL = 1
    }

    [SerializeField]
    private UISprite _background;
    [SerializeField]
    private string _rowResourceId;

    private DigitScrollList _scrollList;

    [SerializeField]
    private int _width = 565;
    [SerializeField]
    private int _height = 160;

    [SerializeField]
    private BackgroundType _bgType = BackgroundType.NORMAL;

    public DigitScrollList Table
    {
        get
        {
            return _scrollList;
        }
    }

    public string ResourceId
    {
        get
        {
            return _rowResourceId;
        }

        set
        {
            _rowResourceId = value;
        }
    }

    public BackgroundType Background
    {
        get
        {
            return _bgType;
        }

        set
        {
            _bgType = value;
            // Setting the property swaps the frame sprite at once, so _background must already be
            // assigned.
            if (_bgType == BackgroundType.TOP_THREE_FRAME)
            {
                _background.spriteName = TOP_THREE_FRAME_SPRITENAME;
            }
            else
            {
                _background.spriteName = NORMAL_SPRITENAME;
            }
        }
    }

    /// <summary>
    /// Uses the serialized resource id and size but always the TOP_THREE_FRAME background, whatever
    /// _bgType holds.
    /// </summary>
    public void Init()
    {
        Init(ResourceId, _width, _height, BackgroundType.TOP_THREE_FRAME);
    }

    public void Init(string resourceId, int width, int height, BackgroundType type)
    {
        ResourceId = resourceId;
        _width = width;
        _height = height;
        Background = type;

        _scrollList = Utilities.InstantiatePrefab("DigitScrollList", gameObject, true).GetComponent<DigitScrollList>();
        SetDimensions(_width, _height);

        _scrollList.transform.localPosition = new Vector3(0f, 0f, -10f);

        // init the scrollview & set the row widget
        _scrollList.ScrollDirection = DigitScrollList.Direction.Vertical;

        _scrollList.WidgetName = ResourceId;
        _scrollList.Init();
        _scrollList.GetDraggablePanel().scrollWheelFactor = 150;
        _scrollList.GetDraggablePanel().momentumAmount = 300;
    }

    public void SetDimensions(int width, int height)
    {
        // Expects a DigitWidgetContainerBounds component on this same GameObject.
        DigitWidgetContainerBounds tableBounds = gameObject.GetComponent<DigitWidgetContainerBounds>();
        tableBounds.Extents = new Rect(0f, 0f, width, height);

        // The frame sits 3 units left and up and grows by 3 on every side, e.g. 565 by 160 gives
        // 571 by 166.
        _background.transform.localPosition = new Vector3(-3, 3, 0);
        _background.width = width + 3 * 2;
        _background.height = height + 3 * 2;

        UIPanel clippingPanel = _scrollList.GetClippingPanel();
        // The clip centre lies half the size right and down from the top-left origin, e.g. 565 by
        // 160 gives centre (282.5, -80) with the full size; the touch box uses the same centre.
        clippingPanel.clipRange = new Vector4(width * .5f, -height * .5f, width, height);

        BoxCollider touchBox = _scrollList.GetTouchBoxCollider();
        touchBox.size = new Vector3(width, height, 0);
        touchBox.center = new Vector3(width * .5f, -height * .5f, -1f);
    }
}
