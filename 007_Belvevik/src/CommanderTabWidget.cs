/*
 * Shows a commander's status on a BelvevikTabWidget tab by choosing the sprite its radio button
 * displays while unchecked. Awake hooks the tab's data and size events and starts in the default
 * off state. On each data update, the first tab argument is read as a CommanderTabWidgetData and
 * passed to UpdateState. UpdateState activates at most one of four sprites (empty slot, looting,
 * injured or default off), and only while the button is unchecked. Size changes stretch the status
 * sprites to the tab's rounded dimensions.
 */
using UnityEngine;

using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility;

/// <summary>
/// A widget to be used of BelvevikTabWidget
/// </summary>
[RequireComponent(typeof(BelvevikTabWidget))]
public class CommanderTabWidget : MonoBehaviour
{
    [SerializeField] private UISprite _offSprite;
    [SerializeField] private UISprite _injuredSprite;
    [SerializeField] private UISprite _lootSprite;
    [SerializeField] private UISprite _emptySprite;

    public static readonly string RES_ID = "CommanderTabWidget";

    private BelvevikTabWidget _tabWidget;

    private void Awake()
    {
        _tabWidget = GetComponent<BelvevikTabWidget>();

        // Removing each handler before adding it keeps one subscription per event even if Awake's
        // hookup runs again on the same tab.
        _tabWidget.onUpdateData -= OnTabDataChange;
        _tabWidget.onUpdateData += OnTabDataChange;
        _tabWidget.onChangeSize -= OnTabSizeChange;
        _tabWidget.onChangeSize += OnTabSizeChange;
        // The starting look is the default off sprite with white text, until the first data update
        // arrives.
        InitState();
    }

    private void OnTabDataChange(GameObject go)
    {
        // Updates with no arguments, or an empty argument array, leave the current state
        // untouched.
        if (_tabWidget.Data.args != null)
        {
            if (_tabWidget.Data.args.Length > 0)
            {
                // The first argument must be a CommanderTabWidgetData, or the cast throws.
                CommanderTabWidgetData data = ((CommanderTabWidgetData)_tabWidget.Data.args[0]);

                UpdateState(data);
            }
        }
    }

    private void OnTabSizeChange(GameObject go)
    {
        Vector2 dim = _tabWidget.Dimensions;

        // Each dimension is rounded before the int cast, so a width of 99.6 becomes 100 rather
        // than being truncated to 99.
        _injuredSprite.width = (int)Utilities.Round(dim.x);
        _injuredSprite.height = (int) Utilities.Round(dim.y);

        _emptySprite.width = (int) Utilities.Round(dim.x);
        _emptySprite.height = (int) Utilities.Round(dim.y);

        _lootSprite.width = (int) Utilities.Round(dim.x);
        _lootSprite.height = (int) Utilities.Round(dim.y);
    }

    /// <summary>
    /// The checks run in order, so an empty slot wins over everything and a looting commander shows
    /// the loot sprite even when injured. Each branch also registers its sprite as the radio
    /// button's offSprite so the button swaps back to it when unchecked.
    /// </summary>
    public void UpdateState(CommanderTabWidgetData data)
    {
        if (data.commanderData == null)
        {
            _injuredSprite.gameObject.SetActive(false);
            _lootSprite.gameObject.SetActive(false);
            _emptySprite.gameObject.SetActive(!_tabWidget.RadioButton.isChecked);
            _offSprite.gameObject.SetActive(false);
            _tabWidget.RadioButton.offSprite = _emptySprite;

            _tabWidget.TextColor = Color.white;
        }
        else if (data.commanderData.Commander.State == CommanderState.LOOT_IDLE)
        {
            _injuredSprite.gameObject.SetActive(false);
            _lootSprite.gameObject.SetActive(!_tabWidget.RadioButton.isChecked);
            _emptySprite.gameObject.SetActive(false);
            _offSprite.gameObject.SetActive(false);
            _tabWidget.RadioButton.offSprite = _lootSprite;
            _tabWidget.TextColor = Color.white;
        }
        else if (data.commanderData.Commander.IsInjured)
        {
            _injuredSprite.gameObject.SetActive(!_tabWidget.RadioButton.isChecked);
            _lootSprite.gameObject.SetActive(false);
            _emptySprite.gameObject.SetActive(false);
            _offSprite.gameObject.SetActive(false);
            _tabWidget.RadioButton.offSprite = _injuredSprite;
            // Injured is the only state that turns the tab text red.
            _tabWidget.TextColor = Color.red;
        }
        else
        {
            // Any commander that is neither looting nor injured falls back to the default off
            // look.
            InitState();
        }
    }

    private void InitState()
    {
        _injuredSprite.gameObject.SetActive(false);
        _lootSprite.gameObject.SetActive(false);
        _emptySprite.gameObject.SetActive(false);
        _offSprite.gameObject.SetActive(!_tabWidget.RadioButton.isChecked);
        _tabWidget.RadioButton.offSprite = _offSprite;

        _tabWidget.TextColor = Color.white;
    }
}
