/*
 * Draws one leaderboard row as a horizontal strip of widgets and switches what it shows between an
 * unselected and a selected state. The first Setup call builds the widgets in column order and
 * lists each one in two visibility sets: the unselected set shows the score and hides the
 * view-on-map button, and the selected set does the reverse. Each Setup, reached through Init,
 * SetData or UpdateData, sizes the click area and pushes rank, movement, sigil or level, name and
 * score into those widgets. Clicking toggles selection.
 */
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using UnityEngine;
using System.Collections.Generic;
using Belvevik.Kotr.Api;

public class LeaderboardRow : MonoBehaviour, IDigitScrollWidget
{
    [SerializeField]
    protected DigitWidgetContainer _row;
    [SerializeField]
    protected UnityEngine.Rect _playerNameRect = new UnityEngine.Rect(0, 0, 236, 50);
    [SerializeField]
    protected UIEventListener _eventListener;
    [SerializeField]
    private BoxCollider _collider;
    [SerializeField]
    private DigitWidgetContainerBounds _bounds;
    [SerializeField]
    protected UISprite _selectedBg;

    [SerializeField]
    private UIAtlas _divAtlas;

    /// <summary>
    /// Set once the widgets exist, so later Setup calls only update them.
    /// </summary>
    protected bool _createdWidgets;

    protected RankMedalWidget _rankMedalWidget;
    protected RankMovementWidget _rankMovementWidget;
    // always created
    protected PlayerLevelWidget _playerLevelWidget;
    // always created
    protected SingleLineTextWidget _playerNameWidget;
    protected LeaderboardButtonWidget _buttonWidget;
    
    protected GameObject _divRank;
    protected GameObject _divDelta;
    protected GameObject _divPlayerLevel;
    protected GameObject _divName;
    
    protected SingleLineTextWidget _scoreValueWidget;

    /// <summary>
    /// Widgets in left-to-right order, handed to the row container in one call.
    /// </summary>
    protected List<GameObject> _colItems = new List<GameObject>();

    /// <summary>
    /// Per-widget visibility for each selection state. Both lists hold the same widgets in the same
    /// order and differ only in the score and button entries.
    /// </summary>
    protected List<DigitWidgetContainer.GameObjectBoolCombo> _unselectedCombo;
    protected List<DigitWidgetContainer.GameObjectBoolCombo> _selectedCombo;
    
    private IUIStateManager _stateManager;

    /// <summary>
    /// When true, the player's own row keeps the unselected layout even while selected.
    /// </summary>
    protected bool _careThatIsPlayer = true;
    
    protected bool _playersRow;
    private Belvevik.Kotr.Model.WorldMap.MapPoint _position;

    /// <summary>
    /// Label width used for the score text, narrower than the 105-wide score widget.
    /// </summary>
    protected int scoreWidth = 96;

    private bool _selected;

    public string RowId { get; set; }

    protected virtual bool IsMilestoneRow()
    {
        return false;
    }
    
    /// <summary>
    /// Handlers are removed before being added, so waking again cannot subscribe them twice.
    /// </summary>
    void Awake()
    {
        _stateManager = Belvevik.Kotr.Services.ClientSingleton.Instance.UIStateManager;
        _eventListener.onClick -= OnRowClick;
        _eventListener.onClick += OnRowClick;
        _eventListener.onHover -= OnRowHover;
        _eventListener.onHover += OnRowHover;
    }

    /// <summary>
    /// Sizes the highlight to the row's bounds, then runs Setup with default data, which builds the
    /// widgets on first use.
    /// </summary>
    public virtual void Init()
    {
        int width = (int)gameObject.GetComponent<DigitWidgetContainerBounds>().Extents.width;
        int height = (int)gameObject.GetComponent<DigitWidgetContainerBounds>().Extents.height;
        _selectedBg.width = width;
        _selectedBg.height = height;
        Setup(new LeaderboardRowData());
    }

    public virtual void SetData(object data)
    {
        UpdateData(data);		
    }

    /// <summary>
    /// data must be a LeaderboardRowData or derive from it, or the cast throws
    /// InvalidCastException.
    /// </summary>
    public virtual void UpdateData(object data)
    {
        Setup((LeaderboardRowData)data);
    }

    /// <summary>
    /// Stays -1 until an index is assigned.
    /// </summary>
    private int _index = -1;
    public int Index
    {
        get
        {
            return _index;
        }
        set
        {
            _index = value;
        }
    }

    public GameObject GameObject
    {
        get
        {
            return gameObject;
        }
    }

    protected virtual void OnRowClick(GameObject go)
    {
        Selected = !Selected;
    }

    /// <summary>
    /// The hover highlight applies only to rows that are neither selected nor the player's own,
    /// since those keep their background on.
    /// </summary>
    protected virtual void OnRowHover(GameObject go, bool state)
    {
        if(!Selected && !_playersRow)
        {
            _selectedBg.gameObject.SetActive(state);
        }        
    }

    public bool Selected
    {
        get
        {
            return _selected;
        }
        // Every assignment reapplies background and widget visibility and repositions the row,
        // even when the value is unchanged.
        set
        {
            _selected = value;
            UpdateSelectedState();
            RefreshLayout();
        }
    }

    protected virtual void UpdateBGSpriteSelectedState()
    {
        // The player's own row always shows the highlight background; other rows show it only
        // while selected.
        if(_playersRow)
        {
            _selectedBg.gameObject.SetActive(true);			
        }
        else
        {
            _selectedBg.gameObject.SetActive(Selected);
        }
    }

    /// <summary>
    /// Chooses the visibility set. Selected rows use the selected set, except the player's own row,
    /// which keeps the unselected set while _careThatIsPlayer is true.
    /// </summary>
    protected virtual void UpdateSelectedState()
    { 
        UpdateBGSpriteSelectedState();

        if( Selected )
        {
            if (_playersRow)
            {
                if(!_careThatIsPlayer)
                {
                    _row.SetWidgetsActive(_selectedCombo);
                }
                else
                {
                    _row.SetWidgetsActive(_unselectedCombo);
                }
            }
            else
            {
                _row.SetWidgetsActive(_selectedCombo);
            }
        }
        else
        {
            _row.SetWidgetsActive(_unselectedCombo);
        }
    }
        
    protected void Setup(LeaderboardRowData data)
    {
        RowId = data.rowId;
        // The collider is centred at half the width and minus half the height because the row
        // extends right and down from its origin; 845 by 50 gives a centre of (422.5, -25, -10).
        _collider.size = new Vector3(data.width, data.height, 0);        
        _collider.center = new Vector3(data.width * .5f, data.height * -.5f, -10);
        _bounds.Extents = new Rect(0, 0, data.width, data.height);
        _selectedBg.width = data.width;
        _selectedBg.height = data.height;
        // Remove-then-add keeps one subscription when a reused row is given the same callback
        // again.
        _eventListener.onClick -= data.clickCallback;
        _eventListener.onClick += data.clickCallback;

        // Widgets are built only once; after that, Setup only refreshes their contents.
        if (!_createdWidgets)
        {
            Clear();
            CreateCommonWidgets();
            CreateUniqueWidgets();
            _createdWidgets = true;
            AddColWidgets();
            UpdateSelectedState();
            RefreshLayout();
        }

        _position = data.mapPoint;
        // Coordinates reach the button only when a point is present; a null point still clears
        // _position, so the view-on-map click then does nothing.
        if (data.mapPoint != null)
        {
            _buttonWidget.ProvinceMapButton.SetCoordinates(data.mapPoint);
        }

        _playersRow = data.playersRow;

        // Setting Selected reapplies visibility and layout, so _playersRow must be assigned first.
        Selected = data.selected;
        _rankMedalWidget.SetRowData(data.rank, data.position, IsMilestoneRow());
        // Milestone rows tick the medal when the rank is above 0.
        if (IsMilestoneRow())
        {
            _rankMedalWidget.Tick(data.rank > 0);
        }
        if (_rankMovementWidget != null)
        {
            _rankMovementWidget.SetMovement(data.movement);
        }

        if (_playerLevelWidget != null)
        {
            // The sigil takes priority over the user id. The widget is reloaded only when that id
            // differs from the one it already shows, and it is hidden when both are empty.
            if (!string.IsNullOrEmpty(data.sigil))
            {
                if (string.IsNullOrEmpty(_playerLevelWidget.SigilUserId) || !data.sigil.Equals(_playerLevelWidget.SigilUserId))
                {
                    _playerLevelWidget.SetData(data.level, data.sigil, data.canAttack);
                }
                _playerLevelWidget.Show();
            }
            else if (!string.IsNullOrEmpty(data.userID))
            {
                if (string.IsNullOrEmpty(_playerLevelWidget.SigilUserId) || !data.userID.Equals(_playerLevelWidget.SigilUserId))
                {
                    _playerLevelWidget.SetData(data.level, data.userID, data.canAttack);
                }

                _playerLevelWidget.Show();
            }
            else
            {
                _playerLevelWidget.Hide();
            }
        }

        _playerNameWidget.SetLabelText(data.playerName, UIWidget.Pivot.TopLeft, _playerNameWidget.MaxWidthFromBounds, Color.white);

        if (_scoreValueWidget != null)
        {
            // The score is localized and right-aligned within a 96-pixel width.
            _scoreValueWidget.SetLabelText(L10NUtils.LocalizeNumber(data.score), UIWidget.Pivot.TopRight, scoreWidth, Color.white);
        }
    }

    /// <summary>
    /// Does nothing for rows without a map point; otherwise it moves the map there and hides the
    /// leaderboards screen from the UI stack.
    /// </summary>
    protected void OnViewOnMapClick(GameObject go)
    {
        if(_position != null)
        {
            Belvevik.Kotr.Services.ClientSingleton.ShowMapPoint(_position);
            _stateManager.HideUI(_stateManager.GetFromStack("LeaderboardsScreen")); 
        }
    }

    protected void AddColWidgets()
    {
        _row.AddWidgetsInOrder(_colItems);
    }

    /// <summary>
    /// Creates a faint divider, white at 15% alpha and 2 by 32, and appends it to the columns;
    /// callers add the returned object to both visibility sets.
    /// </summary>
    protected GameObject AddDivider()
    {
        Divider divider = Utilities.InstantiatePrefab("DividerWidget").GetComponent<Divider>();
        divider.SpriteAtlas = _divAtlas;
        divider.SpriteColor = new Color(1, 1, 1, 0.15f);
        divider.SizePixelSize(2, 32, true, 20, Divider.FivePointPivot.Center);
        _colItems.Add(divider.gameObject);
        return divider.gameObject;
    }

    /// <summary>
    /// Builds the columns every row has (padding, rank medal, divider, movement, divider, level or
    /// sigil, divider and name), each shown in both states.
    /// </summary>
    protected virtual void CreateCommonWidgets()
    {
        _unselectedCombo = new List<DigitWidgetContainer.GameObjectBoolCombo>();
        _selectedCombo = new List<DigitWidgetContainer.GameObjectBoolCombo>();

        PaddingWidget padding = Utilities.InstantiatePrefab("PaddingWidget").GetComponent<PaddingWidget>();
        padding.PaddingWidthHeight = new Vector2(5, 50);
        _colItems.Add(padding.gameObject);
        _unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(padding.gameObject, true));
        _selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(padding.gameObject, true));

        // Rank Medal
        _rankMedalWidget = Utilities.InstantiatePrefab("RankMedalWidget").GetComponent<RankMedalWidget>();
        _colItems.Add(_rankMedalWidget.gameObject);
        _unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_rankMedalWidget.gameObject, true));
        _selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_rankMedalWidget.gameObject, true));
        _divRank = AddDivider();
        _unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_divRank, true));
        _selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_divRank, true));

        // Rank Movement
        _rankMovementWidget = Utilities.InstantiatePrefab("RankMovementWidget").GetComponent<RankMovementWidget>();
        _colItems.Add(_rankMovementWidget.gameObject);
        _unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_rankMovementWidget.gameObject, true));
        _selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_rankMovementWidget.gameObject, true));

        // Rank Delta
        _divDelta = AddDivider();
        _unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_divDelta, true));
        _selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_divDelta, true));


        // Player level
        _playerLevelWidget = Utilities.InstantiatePrefab("PlayerLevelWidget").GetComponent<PlayerLevelWidget>();
        _playerLevelWidget.SetData(0, string.Empty, true);
        _colItems.Add(_playerLevelWidget.gameObject);
        _unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_playerLevelWidget.gameObject, true));
        _selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_playerLevelWidget.gameObject, true));


        _divPlayerLevel = AddDivider();
        _unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_divPlayerLevel, true));
        _selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_divPlayerLevel, true));

        // Player name
        _playerNameWidget = Utilities.InstantiatePrefab("SingleLineTextWidget").GetComponent<SingleLineTextWidget>();
        _playerNameWidget.Init(_playerNameRect, 7, -14);
        _colItems.Add(_playerNameWidget.gameObject);
        _unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_playerNameWidget.gameObject, true));
        _selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_playerNameWidget.gameObject, true));
    }

    /// <summary>
    /// Adds the score and view-on-map columns after a divider. The score shows only when unselected
    /// and the button only when selected, so selecting a row swaps the score for the button.
    /// </summary>
    protected virtual void CreateUniqueWidgets()
    {
        _playerLevelWidget.UseLevel = true;

        _divName = AddDivider();
        _unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_divName, true));
        _selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_divName, true));

        // Score value
        _scoreValueWidget = Utilities.InstantiatePrefab("SingleLineTextWidget").GetComponent<SingleLineTextWidget>();
        _scoreValueWidget.Init(new Rect(0, 0, 105, 50), 7, -14);
        _colItems.Add(_scoreValueWidget.gameObject);
        _unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_scoreValueWidget.gameObject, true));
        _selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_scoreValueWidget.gameObject, false));

        _buttonWidget = Utilities.InstantiatePrefab("LeaderboardButtonWidget").GetComponent<LeaderboardButtonWidget>();
        _buttonWidget.Button = LeaderboardButtonWidget.ButtonType.VIEW_ON_MAP;
        _buttonWidget.Label = L10NUtils.Localize("leaderboards_screen_viewmap_button");
        // Assignment replaces any handler the button already had.
        _buttonWidget.GetEventListener().onClick = OnViewOnMapClick;
        _colItems.Add(_buttonWidget.gameObject);
        _unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_buttonWidget.gameObject, false));
        _selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_buttonWidget.gameObject, true));

    }

    public void RefreshLayout()
    {
        _row.ForceReposition();
    }

    /// <summary>
    /// Empties the row container; Setup calls it just before the first build.
    /// </summary>
    public void Clear()
    {
        _row.ClearWidgets();
    }
}
