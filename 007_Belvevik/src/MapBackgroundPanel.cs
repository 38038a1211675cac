/*
 * Lays out a map info panel with one or two columns: a main column and an optional extra-info
 * column, separated by a padding divider. Init or ShowUI builds the ordered widget list. Resize
 * then tweens the background width and the container position. A column is faded in only once it
 * has data and the resize has finished; until then its network spinner shows. Each column reports
 * its data through a callback registered in Init or AddExtraInfoWidget. The panel owns the columns
 * it is given: Reset unregisters and destroys them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Belvevik.Shared.Utility;
using Belvevik.StateManager.API;
using Belvevik.Lumberjack;
using Belvevik.Shared.Utility.Locale;

public class MapBackgroundPanel : MonoBehaviour, IUIManaged
{
    public enum ExtraInfoAlignment
    {
        APPEAR_ON_LEFT,
        APPEAR_ON_RIGHT
    }

    public enum BackgroundType
    {
        NORMAL,
        NORMAL_WITH_ARROW,
        WARNING,
        WARNING_WITH_ARROW
    }

    /// <summary>
    /// The shared length, in seconds, of the background, container and column fade tweens.
    /// </summary>
    private static readonly float TWEEN_DURATION = 0.5f;
    private static readonly string BG_TYPE_NORMAL = "panel_bg_standard";
    private static readonly string BG_TYPE_WARNING = "panel_bg_warning";

    /// <summary>
    /// These are the background widths for one and two columns. Resize also centres the container
    /// at minus half of them: -150 or -283.
    /// </summary>
    private static readonly int ONE_COL_WIDTH = 300;
    private static readonly int TWO_COL_WIDTH = 566;
    /// <summary>
    /// This is the size of the padding widget inserted between two columns.
    /// </summary>
    private static readonly int DIV_WIDTH = 3;
    private static readonly int DIV_HEIGHT = 140;

    [SerializeField] private UISprite _bg;
    [SerializeField] private UISprite _icon;
    [SerializeField] private TweenWidth _resizeBgTween;
    [SerializeField] private TweenGroup _showHidePanelTween;
    [SerializeField] private PrefabInstantiator _digitContainerHolder;
    [SerializeField] private UISprite _mainSpinner;
    [SerializeField] private UISprite _extraInfoSpinner;
    [SerializeField] private UISprite _divider;
    [SerializeField] private UIGrid _spinnerGrid;
    [SerializeField] private UISprite _panelArrow;

    private ExtraInfoAlignment _infoAlignment;
    private DigitWidgetContainer _container;
    private TweenPosition _containerPosTween;
    /// <summary>
    /// This is true from Resize until the background tween finishes. While it is set, data
    /// callbacks only record readiness, and OnResizeFinished does the fading in.
    /// </summary>
    private bool _isResizing;

    private WidgetData _mainWidget;
    private WidgetData _extraInfoWidget;
    private GameObject _padding;

    /// <summary>
    /// Set by Resize and cleared by Reset or RepositionContents. It makes a late data arrival force
    /// the container to reposition.
    /// </summary>
    private bool _needsReposition;

    /// <summary>
    /// This holds the column GameObjects in display order. It has exactly 1 entry for one column,
    /// or 3 for column, padding, column. The code tests Count == 3 to mean "two columns".
    /// </summary>
    private List<GameObject> _widgets = new List<GameObject>(2);

    public int Id
    {
        get;
        set;
    }

    /// <summary>
    /// Pairs a column with its spinner and its fade-in state. hasRequiredData records whether the
    /// column's data callback has fired.
    /// </summary>
    private class WidgetData
    {
        public IMapPanelColumn column;
        public UIPanel panel;
        public TweenAlpha ta;
        public UISprite networkSpinner;
        public bool hasRequiredData;

        public WidgetData(IMapPanelColumn column, UISprite networkSpinner)
        {
            this.column = column;
            this.networkSpinner = networkSpinner;
            this.hasRequiredData = false;

            // Adding a UIPanel with cascadeAlpha lets the single TweenAlpha on the root fade every
            // child widget of the column together.
            panel = this.column.GetGameObject().GetComponent<UIPanel>();
            if (panel == null)
            {
                panel = this.column.GetGameObject().AddComponent<UIPanel>();
            }
            panel.cascadeAlpha = true;

            ta = this.column.GetGameObject().GetComponent<TweenAlpha>();
            if (ta == null)
            {
                ta = this.column.GetGameObject().AddComponent<TweenAlpha>();
            }

            ta.method = UITweener.Method.EaseInOut;
            ta.duration = TWEEN_DURATION;
            ta.style = UITweener.Style.Once;
            ta.steeperCurves = false;

            // The fade runs from 0 to 1 but stays disabled until Show, so it does not play when
            // the component is added.
            ta.from = 0.0f;
            ta.to = 1.0f;

            this.ta.enabled = false;
        }

        public void Show()
        {
            // An already visible column returns early, so repeated ready callbacks do not restart
            // its fade.
            if (panel.gameObject.activeSelf)
            {
                return;
            }

            panel.gameObject.SetActive(true);
            networkSpinner.gameObject.SetActive(false);
            ta.enabled = true;
            // The fade is started forward and then rewound, so it always runs fully from 0 to 1.
            ta.Play(true);
            ta.Reset();
        }

        /// <summary>
        /// Hiding the column reveals its spinner in its place while data is pending.
        /// </summary>
        public void Hide()
        {
            panel.gameObject.SetActive(false);
            networkSpinner.gameObject.SetActive(true);
        }
    }

    void Awake()
    {
        // The container instantiated here lives for the panel's lifetime. Its own reposition
        // animation is off because this panel tweens the holder's position itself.
        _container = _digitContainerHolder.InstantiatePrefab<DigitWidgetContainer>();
        _container.AnimateReposition = false;

        _containerPosTween = _digitContainerHolder.gameObject.AddComponent<TweenPosition>();
        _containerPosTween.method = UITweener.Method.EaseInOut;
        _containerPosTween.style = UITweener.Style.Once;
        // from and to both equal the current position, so the tween is inert until Resize gives it
        // a target.
        _containerPosTween.from = _digitContainerHolder.transform.localPosition;
        _containerPosTween.to = _digitContainerHolder.transform.localPosition;
        _containerPosTween.duration = TWEEN_DURATION;
        _containerPosTween.steeperCurves = false;
        _containerPosTween.enabled = false;

        _infoAlignment = ExtraInfoAlignment.APPEAR_ON_RIGHT;
        _divider.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns the panel to an empty, one-column state. It stops both data subscriptions before
    /// destroying the column objects, so no callback reaches a destroyed column.
    /// </summary>
    private void Reset()
    {
        _needsReposition = false;

        _extraInfoSpinner.gameObject.SetActive(false);
        _mainSpinner.gameObject.SetActive(false);
        _spinnerGrid.Reposition(true);

        if (_mainWidget != null)
        {
            _mainWidget.column.UnregisterForDataReceived(SetMainWidgetReady);
            Destroy(_mainWidget.column.GetGameObject());
            _mainWidget = null;
        }

        if (_extraInfoWidget != null)
        {
            _extraInfoWidget.column.UnregisterForDataReceived(SetExtraInfoWidgetReady);
            Destroy(_extraInfoWidget.column.GetGameObject());
            _extraInfoWidget = null;
        }

        _infoAlignment = ExtraInfoAlignment.APPEAR_ON_RIGHT;
        _padding = null;
        _divider.gameObject.SetActive(false);
        SetIcon(string.Empty);
    }

    /// <summary>
    /// Must run after _widgets is rebuilt. It pushes the list into the container and hides columns
    /// without data. It then animates to the layout the entry count implies, and OnResizeFinished
    /// completes the layout.
    /// </summary>
    private void Resize()
    {
        _needsReposition = true;
        _isResizing = true;

        _container.AddWidgetsInOrder(_widgets, true);

        if (_mainWidget != null && !_mainWidget.hasRequiredData)
        {
            _mainWidget.Hide();
        }

        if (_extraInfoWidget != null && !_extraInfoWidget.hasRequiredData)
        {
            _extraInfoWidget.Hide();
        }

        // Example: going from one to two columns with _bg.width at 300 tweens the width from 300
        // to 566 and moves the container to x = -283.
        int targetWidth = _widgets.Count == 3 ? TWO_COL_WIDTH : ONE_COL_WIDTH;

        _resizeBgTween.from = _bg.width;
        _resizeBgTween.to = targetWidth;
        // Removing the handler before adding it keeps repeated Resize calls from registering
        // OnResizeFinished more than once.
        _resizeBgTween.onFinished -= OnResizeFinished;
        _resizeBgTween.onFinished += OnResizeFinished;
        _resizeBgTween.enabled = true;
        _resizeBgTween.duration = TWEEN_DURATION;

        _resizeBgTween.Play(true);
        _resizeBgTween.Reset();

        _containerPosTween.from = _digitContainerHolder.transform.localPosition;
        _containerPosTween.to = new Vector3(Mathf.Round(-targetWidth * 0.5f), _digitContainerHolder.transform.localPosition.y, _digitContainerHolder.transform.localPosition.z);

        _containerPosTween.Play(true);
        _containerPosTween.Reset();

        _spinnerGrid.Reposition(true);
        // _bg.width here is still the width at the start of the tween, not the target.
        _spinnerGrid.transform.localPosition = _widgets.Count == 3 ? new Vector3(-Mathf.Round(_bg.width / 2f), 0.0f, 0.0f) : Vector3.zero;
    }

    /// <summary>
    /// Runs when the background tween completes. It shows the divider only for two columns and
    /// sizes the BoxCollider to the final background, so the touch area matches. It then fades in
    /// each column whose data already arrived and flushes any pending reposition.
    /// </summary>
    private void OnResizeFinished(UITweener tween)
    {
        _isResizing = false;
        _divider.gameObject.SetActive(_widgets.Count == 3);
        _bg.gameObject.GetComponent<BoxCollider>().size = new Vector3(_bg.width, _bg.height, 1f);

        if (_extraInfoWidget != null)
        {
            // The extra column's spinner stays on only while that column is still waiting for
            // data.
            _extraInfoWidget.networkSpinner.gameObject.SetActive(!_extraInfoWidget.hasRequiredData);

            if (_extraInfoWidget.hasRequiredData)
            {
                _extraInfoWidget.Show();
            }
        }

        if (_mainWidget != null && _mainWidget.hasRequiredData)
        {
            _mainWidget.Show();
        }

        _mainSpinner.gameObject.SetActive(false);
        RepositionContents();
    }

    public Transform GetContainerTransform()
    {
        return _container.transform;
    }

    /// <summary>
    /// These overloads default to a normal background and no icon.
    /// </summary>
    public void Init(IMapPanelColumn mainWidget, IMapPanelColumn extraInfoWidget, ExtraInfoAlignment infoAlignment)
    {
        Init(mainWidget, extraInfoWidget, infoAlignment, BackgroundType.NORMAL, string.Empty);
    }

    public void Init(IMapPanelColumn mainWidget, IMapPanelColumn extraInfoWidget, ExtraInfoAlignment infoAlignment, BackgroundType bgType)
    {
        Init(mainWidget, extraInfoWidget, infoAlignment, bgType, string.Empty);
    }

    public void Init(IMapPanelColumn mainWidget, IMapPanelColumn extraInfoWidget, ExtraInfoAlignment infoAlignment, BackgroundType bgType, string icon)
    {
        // Both NORMAL variants use the standard sprite and both WARNING variants use the warning
        // sprite. The arrow is shown only for the _WITH_ARROW variants: white for normal, red for
        // warning.
        _bg.spriteName = bgType == BackgroundType.NORMAL || bgType == BackgroundType.NORMAL_WITH_ARROW ? BG_TYPE_NORMAL : BG_TYPE_WARNING;

        _panelArrow.gameObject.SetActive(bgType == BackgroundType.NORMAL_WITH_ARROW || bgType == BackgroundType.WARNING_WITH_ARROW);
        if (bgType == BackgroundType.NORMAL_WITH_ARROW)
        {
            _panelArrow.color = Color.white;
        }
        else if (bgType == BackgroundType.WARNING_WITH_ARROW)
        {
            _panelArrow.color = Utilities.KOTR_Red_Color;
        }

        // Reset destroys the previous columns and clears the icon, so the icon is set after it.
        Reset();
        SetIcon(icon);

        _infoAlignment = infoAlignment;

        _container.ClearWidgets(true);
        _widgets.Clear();

        // mainWidget must not be null. It is dereferenced here regardless of alignment, while
        // extraInfoWidget may be null.
        mainWidget.MapPanel = this;
        _mainWidget = new WidgetData(mainWidget, _mainSpinner);

        // A right alignment gives the order main, padding, extra. A left alignment gives extra,
        // padding, main. A missing extra column leaves only the main column and no padding.
        if (_infoAlignment == ExtraInfoAlignment.APPEAR_ON_RIGHT)
        {
            _widgets.Add(mainWidget.GetGameObject());
            _mainWidget.column.RegisterForDataReceived(SetMainWidgetReady);

            if (extraInfoWidget != null)
            {
                extraInfoWidget.MapPanel = this;
                _padding = AddPadding(_widgets, DIV_WIDTH, DIV_HEIGHT);

                _extraInfoWidget = new WidgetData(extraInfoWidget, _extraInfoSpinner);
                _widgets.Add(extraInfoWidget.GetGameObject());
                _extraInfoWidget.column.RegisterForDataReceived(SetExtraInfoWidgetReady);
            }
        }
        else
        {
            if (extraInfoWidget != null)
            {
                extraInfoWidget.MapPanel = this;
                _extraInfoWidget = new WidgetData(extraInfoWidget, _extraInfoSpinner);
                _widgets.Add(extraInfoWidget.GetGameObject());
                _extraInfoWidget.column.RegisterForDataReceived(SetExtraInfoWidgetReady);
                _padding = AddPadding(_widgets, DIV_WIDTH, DIV_HEIGHT);
            }

            _widgets.Add(mainWidget.GetGameObject());
            _mainWidget.column.RegisterForDataReceived(SetMainWidgetReady);
        }

        Resize();
    }

    /// <summary>
    /// The padding GameObject is returned so RemoveExtraInfoWidget can later take it out of the
    /// list and destroy it.
    /// </summary>
    private GameObject AddPadding(List<GameObject> widgets, int width, int height)
    {
        PaddingWidget widget = Utilities.InstantiatePrefab("PaddingWidget").GetComponent<PaddingWidget>();

        widget.PaddingWidthHeight = new Vector2(width, height);

        widgets.Add(widget.gameObject);
        return widget.gameObject;
    }

    /// <summary>
    /// Requires a prior Init, because _mainWidget.column is used to rebuild the list. Adding is
    /// refused when two columns already exist.
    /// </summary>
    public void AddExtraInfoWidget(IMapPanelColumn extraInfoWidget, bool setReady = false)
    {
        if (_widgets.Count == 3)
        {
            Logger.LogUi(LogLevel.ERROR, "Cannot add more than 2 widgets to a MapBackgroundPanel");
            return;
        }

        _container.ClearWidgets(false);
        _widgets.Clear();

        extraInfoWidget.MapPanel = this;

        _extraInfoWidget = new WidgetData(extraInfoWidget, _extraInfoSpinner);
        _extraInfoWidget.column.RegisterForDataReceived(SetExtraInfoWidgetReady);

        if (_infoAlignment == ExtraInfoAlignment.APPEAR_ON_LEFT)
        {
            _widgets.Add(extraInfoWidget.GetGameObject());
            _padding = AddPadding(_widgets, DIV_WIDTH, DIV_HEIGHT);
            _widgets.Add(_mainWidget.column.GetGameObject());
        }
        else
        {
            _widgets.Add(_mainWidget.column.GetGameObject());
            _padding = AddPadding(_widgets, DIV_WIDTH, DIV_HEIGHT);
            _widgets.Add(_extraInfoWidget.column.GetGameObject());
        }

        Resize();

        // Marking the column ready during the resize only records it, because _isResizing is true.
        // Both spinners are then shown, and OnResizeFinished switches them off when the resize
        // ends.
        if (setReady)
        {
            SetExtraInfoWidgetReady(null);
            _mainSpinner.gameObject.SetActive(true);
            _extraInfoSpinner.gameObject.SetActive(true);
            _spinnerGrid.Reposition(true);
        }
    }

    /// <summary>
    /// Only valid in the two-column state. It stops the extra column's callback, drops the extra
    /// column and the padding from the layout, and resizes back to one column.
    /// </summary>
    public void RemoveExtraInfoWidget()
    {
        if (_widgets.Count != 3)
        {
            Logger.LogUi(LogLevel.ERROR, "Cannot remove info widget as one has not been added to this MapBackgroundPanel");
            return;
        }

        _container.ClearWidgets(false);
        _extraInfoWidget.column.UnregisterForDataReceived(SetExtraInfoWidgetReady);
        _widgets.Remove(_extraInfoWidget.column.GetGameObject());
        _widgets.Remove(_padding);
        Destroy(_padding);
        _extraInfoWidget = null;

        Resize();
    }

    /// <summary>
    /// A null or empty name hides the icon, and Reset uses that to clear it.
    /// </summary>
    public void SetIcon(string icon)
    {
        _icon.gameObject.SetActive(!string.IsNullOrEmpty(icon));

        if (_icon.gameObject.activeSelf)
        {
            Utilities.ChangeSprite(_icon, icon);
        }
    }

    /// <summary>
    /// During a resize this only records readiness. OnResizeFinished then performs the Show.
    /// </summary>
    private void SetMainWidgetReady(GameObject go)
    {
        _mainWidget.hasRequiredData = true;

        if (!_isResizing)
        {
            _mainWidget.Show();
        }
    }

    private void SetExtraInfoWidgetReady(GameObject go)
    {
        _extraInfoWidget.hasRequiredData = true;

        if (!_isResizing)
        {
            _extraInfoWidget.Show();
        }

        // Data that arrives after a layout change still has a pending reposition. The container is
        // repositioned at the end of the frame, once the newly shown column has updated.
        if (_needsReposition)
        {
            if (!_isResizing)
            {
                _extraInfoWidget.Show();
            }

            StartCoroutine(RepositionDelayed());
        }
    }

    private IEnumerator RepositionDelayed()
    {
        yield return new WaitForEndOfFrame();
        _container.ForceReposition(true);
    }

    /// <summary>
    /// Both of these return false or null before any Init.
    /// </summary>
    public bool HasExtraInfoWidget()
    {
        return _extraInfoWidget != null && _extraInfoWidget.column != null;
    }

    public GameObject GetMainWidget()
    {
        if (_mainWidget != null && _mainWidget.column != null)
        {
            return _mainWidget.column.GetGameObject();
        }

        return null;
    }

    /// <summary>
    /// These are the cached arguments for ShowUI, passed as args[0] of InitUIFromCache. A boxed
    /// value of another type makes the cast throw.
    /// </summary>
    public struct InitArgs
    {
        public IMapPanelColumn mainWidget;
        public IMapPanelColumn extraInfoWidget;
        public ExtraInfoAlignment infoAlignment;
        public BackgroundType bg;
        public string icon;
    }

    private InitArgs _args;

    #region IUIManaged implementation
    public void InitUIFromCache(object[] args)
    {
        _args = (InitArgs)args[0];
        // Starting at the one-column width means the first Resize tweens from 300.
        _bg.width = ONE_COL_WIDTH;
    }

    public void ShowUI(OnAnimationCompleted callback)
    {
        _showHidePanelTween.onFinished = new TweenGroup.AllTweensCompleted(callback);
        _showHidePanelTween.Play(true);

        // The argument references are cleared after Init so that HideUI does not destroy columns
        // the panel now owns. Reset destroys those instead.
        Init(_args.mainWidget, _args.extraInfoWidget, _args.infoAlignment, _args.bg, _args.icon);
        _args.mainWidget = null;
        _args.extraInfoWidget = null;

        if (_mainWidget != null)
        {
            _mainWidget.column.RequestData();
        }

        if (_extraInfoWidget != null)
        {
            _extraInfoWidget.column.RequestData();
        }
    }

    public void RepositionContents()
    {
        if (_needsReposition)
        {
            _container.ForceReposition(true);
            _needsReposition = false;
        }
    }

    /// <summary>
    /// Reset destroys the columns the panel owns. Any cached columns that ShowUI never consumed are
    /// destroyed separately.
    /// </summary>
    public void HideUI(OnAnimationCompleted callback)
    {
        MapTouchCapture.StopTrackingObject();

        _showHidePanelTween.onFinished = new TweenGroup.AllTweensCompleted(callback);
        _showHidePanelTween.Play(false);

        Reset();

        if (_args.mainWidget != null)
        {
            Destroy(_args.mainWidget.GetGameObject());
            _args.mainWidget = null;
        }

        if (_args.extraInfoWidget != null)
        {
            Destroy(_args.extraInfoWidget.GetGameObject());
            _args.extraInfoWidget = null;
        }
    }

    public void ReturnUIToCache()
    {
    }
    #endregion

    #region IUIManageable implementation
    /// <summary>
    /// This replays the show tween without rebuilding the columns or requesting data.
    /// </summary>
    public void Show()
    {
        _showHidePanelTween.Play(true);
    }
    #endregion
}
