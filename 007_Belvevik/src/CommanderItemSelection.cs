/*
 * Drives a commander picker that shows one commander at a time from the list given to Setup, with
 * arrows to step through it and a fade on the bust between choices. Setup picks the starting
 * commander and calls SetCommanderData, which fills in the bust, name, level, arrow visibility,
 * set-bonus line, border and state-coloured background, then rebuilds the bonus text. Arrow clicks
 * go through ChangeSelectedCommander and the AnimateToNewCommander coroutine, which swaps the data
 * while the bust is fully transparent. Each newly shown commander is reported through
 * OnValueChangedCallback. SelectedItems sets which bonuses are drawn in gold, and clicking the
 * bust widget shows the bonus text in place of the level and commander buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belvevik.Kotr.Buffs;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class CommanderItemSelection : MonoBehaviour
{
  /// <summary>
  /// Receives the Id of the commander just shown, after its data has been applied to the widget.
  /// </summary>
  public delegate void CommanderSelectionWidgetValueChanged(int commanderId);

  [SerializeField]
  private UISprite _commanderImage;

  [SerializeField]
  private UILabel _commanderNameLabel;

  [SerializeField]
  private UILabel _commanderLevelLabel;

  [SerializeField]
  private UIEventListener _leftArrowButton;

  [SerializeField]
  private UIEventListener _rightArrowButton;

  [SerializeField]
  private UIEventListener _clickWidget;

  [SerializeField]
  private UIEventListener _commanderClicked;

  [SerializeField]
  private GameObject _normalBorder;

  [SerializeField]
  private UIEventListener _levelButton;

  [SerializeField]
  private UISprite _fancyBorder;

  [SerializeField]
  private UISprite _bgSprite;

  [SerializeField]
  private PrefabInstantiator _scrollableLabelInstantiator;

  [SerializeField]
  private UILabel _setBonusLabel;

  private ScrollableLabel _buffLabel;

  /// <summary>
  /// Commander list from the last non-empty Setup call; it stays null until then.
  /// </summary>
  private List<CommanderData> _data;

  /// <summary>
  /// Position of the shown commander in _data; it stays -1 until Setup runs.
  /// </summary>
  private int _commanderIndex = -1;

  private UIAtlas _commanderAtlas;

  /// <summary>
  /// Set while a fade is running, so further arrow clicks are ignored until the new bust is fully
  /// shown.
  /// </summary>
  private bool _animatingToNewCommander;

  private Belvevik.StateManager.API.IUIStateManager _stateManager;

  /// <summary>
  /// Items are matched by reference, not by equality, to pick which bonuses are drawn in gold.
  /// </summary>
  private List<ItemInfo> _selectedItems;

  private CommanderData _commanderData;

  public CommanderSelectionWidgetValueChanged OnValueChangedCallback;

  /// <summary>
  /// Tracks whether the scrolling bonus text is showing; ClickBuffView flips it.
  /// </summary>
  private bool _isBuffViewOn;

  public UIEventListener LevelButton
  {
    get
    {
      return _levelButton;
    }
  }

  private void Awake()
  {
    _stateManager = ClientSingleton.Instance.UIStateManager;
    // The bust atlas is loaded once here; sprite names set later in SetCommanderData are looked up
    // in it.
    _commanderAtlas = (ClientSingleton.Instance.AssetBundleManager.LoadAsset("ngui_atlases/commander_busts_atlas", typeof(UIAtlas)) as GameObject).GetComponent<UIAtlas>();
    _commanderImage.atlas = _commanderAtlas;
    // Each handler is removed before it is added, so it is attached at most once even if the
    // listener already held it.
    _leftArrowButton.onClick -= OnLeftArrowClick;
    _leftArrowButton.onClick += OnLeftArrowClick;
    _rightArrowButton.onClick -= OnRightArrowClick;
    _rightArrowButton.onClick += OnRightArrowClick;
    _clickWidget.onClick -= ClickBuffView;
    _clickWidget.onClick += ClickBuffView;
    _commanderClicked.onClick -= CommanderClick;
    _commanderClicked.onClick += CommanderClick;
    // The bonus label is created once and hidden until ClickBuffView turns the bonus view on;
    // SetBuffText writes into it.
    _buffLabel = _scrollableLabelInstantiator.InstantiatePrefab<ScrollableLabel>();
    _buffLabel.SetData(210f, 220f, string.Empty);
    _scrollableLabelInstantiator.gameObject.SetActive(false);
  }

  private IEnumerator GoBackToCommandersScreen()
  {
    yield return ClientSingleton.Instance.UIStateManager.CloseAllOpenUI();

    // The exit arguments ask for the commanders screen in army-management mode, focused on the
    // commander shown here.
    Dictionary<string, object> args = new Dictionary<string, object>();
    CommanderScreenArgs comArgs = default (CommanderScreenArgs);
    comArgs.commanderIdToShow = _commanderData.Id;
    comArgs.mode = CommandersScreen.ScreenMode.ARMY_MANAGEMENT;
    args.Add("panel_to_open", "CommandersScreen");
    args.Add("panel_arg", comArgs);
    ClientSingleton.Instance.TransitionManager.ExitAdditiveScene(false, args);
  }

  private void CommanderClick(GameObject go)
  {
    if (_commanderData != null)
    {
      // Runs on the client singleton rather than on this component, so the coroutine keeps running
      // if this widget is disabled or destroyed while the UI closes.
      ClientSingleton.Instance.StartCoroutine(GoBackToCommandersScreen());
    }
  }

  private void ClickBuffView(GameObject go)
  {
    // Switches between the two views: the bonus label is shown while the level button and the bust
    // click target are hidden, and the reverse.
    _isBuffViewOn = !_isBuffViewOn;
    _clickWidget.GetComponent<HoverGroups>().ForceOn(_isBuffViewOn);
    _scrollableLabelInstantiator.gameObject.SetActive(_isBuffViewOn);
    _levelButton.gameObject.SetActive(!_isBuffViewOn);
    _commanderClicked.gameObject.SetActive(!_isBuffViewOn);
  }

  /// <summary>
  /// Hiding the widget stops a running fade: it is settled here, so arrow clicks are taken again and
  /// the bust is opaque.
  /// </summary>
  private void OnEnable()
  {
    _animatingToNewCommander = false;
    _commanderImage.alpha = 1f;
  }

  private void OnLeftArrowClick(GameObject go)
  {
    ChangeSelectedCommander(_commanderIndex - 1);
  }

  private void OnRightArrowClick(GameObject go)
  {
    ChangeSelectedCommander(_commanderIndex + 1);
  }

  private void ChangeSelectedCommander(int newIndex)
  {
    if (!_animatingToNewCommander)
    {
      _animatingToNewCommander = true;
      // The index is clamped, so a step past either end keeps the end commander. For example, with
      // 3 commanders, index 2 plus one stays 2 and replays the fade on the same commander.
      _commanderIndex = Mathf.Clamp(newIndex, 0, _data.Count - 1);
      StartCoroutine(AnimateToNewCommander(_data[_commanderIndex]));
    }
  }

  private IEnumerator AnimateToNewCommander(CommanderData commanderData)
  {
    // At 7 alpha per second, each fade from 1 to 0, and back, takes about 0.14 s.
    float fadespeed = 7f;
    while (_commanderImage.alpha > 0f)
    {
      _commanderImage.alpha = Mathf.Max(_commanderImage.alpha - Time.deltaTime * fadespeed, 0f);
      yield return null;
    }

    // The data is swapped while the bust is fully transparent, so the change of sprite is never
    // seen.
    SetCommanderData(commanderData);

    if (OnValueChangedCallback != null)
    {
      OnValueChangedCallback(commanderData.Id);
    }

    while (_commanderImage.alpha < 1f)
    {
      _commanderImage.alpha = Mathf.Min(_commanderImage.alpha + Time.deltaTime * fadespeed, 1f);
      yield return null;
    }

    _animatingToNewCommander = false;
  }

  private void SetBuffText()
  {
    if (_commanderData != null)
    {
      // The text is rebuilt from scratch on each call, starting with the localized heading.
      _buffLabel.Text = L10NUtils.Localize("crafting_cmdr_info_item_bonuses") + ":\n\n";

      // CommanderEquipment must hold at least six entries; they are listed in the order 0, 3, 1,
      // 4, 2, 5, which pairs slot i with slot i+3.
      List<ItemInfo> items = _commanderData.CommanderEquipment;
      List<ItemInfo> displayItems = new List<ItemInfo>();
      displayItems.Add(items[0]);
      displayItems.Add(items[3]);
      displayItems.Add(items[1]);
      displayItems.Add(items[4]);
      displayItems.Add(items[2]);
      displayItems.Add(items[5]);

      // Empty slots are skipped. For each item only its first buff is shown: the applies-to and
      // scenario lines, in gold if the item is selected, then the value in green and a blank line.
      foreach (ItemInfo item in displayItems)
      {
        if (item != null)
        {
          BuffInfo info = item.CommanderItemInfo.Buffs[0];

          bool selectedItem = _selectedItems != null && _selectedItems.Find((ItemInfo i) =>
          {
            return object.ReferenceEquals(i, item);
          }) != null;

          if (selectedItem)
          {
            _buffLabel.Text += Utilities.COLOR_Gold;
          }

          _buffLabel.Text += Utilities.CraftingBuffAppliesToLocale(info, true) + "\n";
          _buffLabel.Text += Utilities.CraftingBuffScenarioToLocale(info, true) + "\n";

          if (selectedItem)
          {
            _buffLabel.Text += Utilities.COLOR_End;
          }

          _buffLabel.Text += Utilities.COLOR_KOTR_Green + Utilities.CraftingBuffValueToLocale(info, true) + Utilities.COLOR_End + "\n\n";
        }
      }
    }
  }

  public void UpdateCommanderLevel(int level)
  {
    _commanderLevelLabel.text = L10NUtils.LocalizeNumber(level);
  }

  public void SetCommanderData(CommanderData commanderData)
  {
    _commanderData = commanderData;

    string spriteName = "commander_bust_" + commanderData.Id.ToString();
    _commanderImage.spriteName = spriteName;
    _commanderNameLabel.text = L10NUtils.Localize("commander_name_CMD_" + commanderData.Id.ToString());
    UpdateCommanderLevel(commanderData.Level.Id);
    // Arrow visibility reads _commanderIndex and _data, so both must be set first. An arrow shows
    // only where a step exists: at index 0 the left arrow is hidden, and at the last index the
    // right arrow.
    _leftArrowButton.gameObject.SetActive(_commanderIndex > 0);
    _rightArrowButton.gameObject.SetActive(_commanderIndex < _data.Count - 1);

    SetBuffText();

    // With a set buff, the border takes the opaque background colour of the first equipped item's
    // asset, and the set-bonus line is written in that colour. Without one, a grey no-bonus line
    // shows and the border is hidden.
    BuffInfo info = commanderData.GetSetBuff();

    if (info != null)
    {
      ItemInfo item = commanderData.CommanderEquipment.Find((c) =>
      {
        return c != null;
      });

      string path = ClientSingleton.Instance.CraftingManifestManager.GetAssetPathForItemId(item.ItemId);
      GameObject obj = ClientSingleton.Instance.AssetBundleManager.LoadAsset(path, typeof(UIAtlas)) as GameObject;
      ItemPlacementHelper helper = obj.GetComponent<ItemPlacementHelper>();
      Color c = helper.BgColor;
      c = new Color(c.r, c.g, c.b, 1f);
      _fancyBorder.color = c;

      _setBonusLabel.text = "[" + NGUITools.EncodeColor(c) + "]" + L10NUtils.Localize("crafting_cmdr_items_full_bonus") + ": ";
      _setBonusLabel.text += Utilities.CraftingBuffAppliesToLocale(info, false) + ", ";
      _setBonusLabel.text += Utilities.CraftingBuffScenarioToLocale(info, false) + ", ";
      _setBonusLabel.text += Utilities.CraftingBuffValueToLocale(info, true) + Utilities.COLOR_End;
    }
    else
    {
      _setBonusLabel.text = Utilities.COLOR_KOTR_Grey + "- " + L10NUtils.Localize("crafting_enemy_army_no_bonus") + " -" + Utilities.COLOR_End;
    }

    _fancyBorder.gameObject.SetActive(info != null);

    // The background defaults to this blue and is replaced by the colour of the commander's state.
    // States not listed here, and data with no commander, keep the default.
    Color color = new Color32(41, 162, 216, 255);

    if (commanderData.Commander != null)
    {
      switch (commanderData.Commander.State)
      {
        case CommanderState.HOLDING:
          color = Utilities.KOTR_Green_Color;
          break;
        case CommanderState.ATTACKING:
          color = Utilities.KOTR_Red_Color;
          break;
        case CommanderState.GATHERING:
          color = Utilities.KOTR_Alliance_Own_Color;
          break;
        case CommanderState.RETURNING:
          color = Color.white;
          break;
        case CommanderState.TRAVELLING:
          color = Utilities.KOTR_Blue_Color;
          break;
      }
    }

    // An injured commander shows red whatever its state, except while HEALING, where the colour
    // already chosen stays.
    if (commanderData.Commander != null && commanderData.Commander.State != CommanderState.HEALING)
    {
      if (commanderData.Commander.IsInjured)
      {
        color = Utilities.KOTR_Red_Color;
      }
    }

    _bgSprite.color = color;
  }

  /// <summary>
  /// Replaces the highlighted items and redraws the bonus text at once; passing null removes all
  /// gold highlighting.
  /// </summary>
  public void SelectedItems(List<ItemInfo> items)
  {
    _selectedItems = items;
    SetBuffText();
  }

  public void Setup(List<CommanderData> data, int startCommanderId)
  {
    // An empty list leaves the widget unchanged: the current list and index are kept and no
    // callback fires. The arrow handlers must not run before data arrives, since there is no list
    // to index then.
    if (data.Count == 0)
    {
      return;
    }

    _data = data;

    CommanderData commanderData = null;
    CommanderData cdata = _data.Find((CommanderData obj) =>
      {
        return obj.Id == startCommanderId;
      });

    // If startCommanderId is missing, the first commander in the list is shown instead.
    if (cdata != null)
    {
      commanderData = cdata;
      _commanderIndex = _data.IndexOf(cdata);
    }
    else
    {
      commanderData = _data[0];
      _commanderIndex = 0;
    }

    // The index is set before this call because SetCommanderData reads it for arrow visibility.
    SetCommanderData(commanderData);

    if (OnValueChangedCallback != null)
    {
      OnValueChangedCallback(commanderData.Id);
    }
  }
}
