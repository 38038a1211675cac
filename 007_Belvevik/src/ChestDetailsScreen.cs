/*
 * Shows the details of one chest: a purchase row on top and a scrolling text block listing the
 * chest's fixed contents, chance-based choices and alliance gifts, written with NGUI colour tags.
 * Setup stores the buy callback and drops the panel to near-zero alpha. SetData then fills the row
 * and the text. A coroutine waits until the text container is active, lays it out and restores
 * full alpha. A buy click on the row reaches AttemptBuy and then the callback given to Setup. The
 * static formatting helpers keep no state and are public.
 */
using System.Collections;
using System.Collections.Generic;
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using UnityEngine;

public class ChestDetailsScreen : MonoBehaviour
{
  [SerializeField]
  private PrefabInstantiator _chestRowPrefab;
  [SerializeField]
  private UIDraggablePanel _dragPanel;
  [SerializeField]
  private DigitWidgetContainer _textContainer;
  [SerializeField]
  private UILabel _summaryTitle;
  [SerializeField]
  private UILabel _summaryText;
  [SerializeField]
  private UILabel _text;
  private ChestRow _chestRow;
  private IUIStateManager _stateManager;
  private List<GameObject> _textWidgets;
  private bool _shouldSetDataOnEnable;
  private ChestRow.BuyChestDelegate _buyChestCallback;
  private static readonly float PADDING_WIDTH = 625f;
  private static readonly float PADDING_HEIGHT = 30f;
  private static readonly int CRAFTING_STONE_ID = 70;
  private static readonly string BULLET = "• ";

  /// <summary>
  /// Registers the text widgets in this order: summary title, summary text, a 625x30 padding
  /// widget, main text. AddWidgetsInOrder stacks them in the order of this list. The coroutine lays
  /// the column out once the container is active.
  /// </summary>
  private void Awake()
  {
    this._stateManager = ClientSingleton.Instance.UIStateManager;
    this._chestRow = this._chestRowPrefab.InstantiatePrefab<ChestRow>();
    this._textWidgets = new List<GameObject>(4);
    this._textWidgets.Add(this._summaryTitle.gameObject);
    this._textWidgets.Add(this._summaryText.gameObject);
    PaddingWidget component = Utilities.InstantiatePrefab("PaddingWidget", this._textContainer.gameObject, true).GetComponent<PaddingWidget>();
    component.PaddingWidthHeight = new Vector2(ChestDetailsScreen.PADDING_WIDTH, ChestDetailsScreen.PADDING_HEIGHT);
    this._textWidgets.Add(component.gameObject);
    this._textWidgets.Add(this._text.gameObject);
    this._textContainer.AddWidgetsInOrder(this._textWidgets, true);
    this.StartCoroutine(this.RepositionOnNextFrame());
  }

  /// <summary>
  /// Each section is added only when its flag is set and its list is non-null and non-empty, so a
  /// definition with nothing to show gives an empty string. Every dynamic ItemChoice gets its own
  /// "chance" heading. A choice with no available items still adds a blank line.
  /// </summary>
  public static string GetFormatedChestData(ChestDefinition chestDetails, bool addStatic, bool addDynamic, bool addGifts)
  {
    string str = string.Empty;
    if (addStatic && chestDetails.StaticItems != null && chestDetails.StaticItems.Count > 0)
    {
      str = str + "[FFFFFF]" + L10NUtils.Localize("chests_info_includes") + "[-]\n";
      str = str + ChestDetailsScreen.ColoredListings(chestDetails.StaticItems) + "\n";
    }
    if (addDynamic && chestDetails.DynamicItems != null && chestDetails.DynamicItems.Count > 0)
    {
      foreach (ItemChoice dynamicItem in chestDetails.DynamicItems)
      {
        if (dynamicItem.AvailableItems != null && dynamicItem.AvailableItems.Count > 0)
        {
          str = str + "[FFFFFF]" + L10NUtils.Localize("chests_info_chance") + "[-]\n";
          str += ChestDetailsScreen.ColoredListings(dynamicItem.AvailableItems);
        }
        str += "\n";
      }
    }
    if (addGifts && chestDetails.Gifts != null && chestDetails.Gifts.Count > 0)
    {
      str = str + "[FFFFFF]" + L10NUtils.Localize("chests_info_alliance") + "[-]\n";
      str += ChestDetailsScreen.ColoredListings(chestDetails.Gifts);
      str += "\n";
    }
    return str;
  }

  /// <summary>
  /// Builds one coloured bullet line per item, and each line closes its colour with "[-]". Items of
  /// any type other than MATERIAL, CRAFTING_STONE, ITEM or CHEST add nothing.
  /// </summary>
  public static string ColoredListings(List<ChestItem> items)
  {
    string str = string.Empty;
    foreach (ChestItem item in items)
    {
      // The rarity key is padded to four digits. For example, rarity 3 gives
      // "crafting_mat_rarity_0003".
      string rarityName = L10NUtils.Localize(string.Format("crafting_mat_rarity_{0:D4}", item.Rarity));
      if (item.Type == ItemType.MATERIAL || item.Type == ItemType.CRAFTING_STONE)
      {
        string colorTag = Utilities.MaterialRarityTextColor(item.Rarity);
        string itemName = string.Empty;
        string levelText = string.Format(L10NUtils.Localize("building_panel_district_level"), L10NUtils.LocalizeNumber(item.Level));
        if (item.Type == ItemType.CRAFTING_STONE)
        {
          // Crafting stones always show the crafting stone name, whatever their ItemId.
          itemName = L10NUtils.Localize(string.Format("crafting_mat_name_{0:D4}", ChestDetailsScreen.CRAFTING_STONE_ID));
          // Placeholder 3 is the count, so the count comes right after the name even though it is
          // the last argument, giving "• Name : x5 (Rarity - Level)".
          str = str + colorTag + ChestDetailsScreen.BULLET + string.Format("{0} : x{3} ({1} - {2})[-]\n", itemName, rarityName, levelText, L10NUtils.LocalizeNumber(item.Count));
        }
        else
        {
          string className = L10NUtils.Localize("chest_material_class");
          itemName = L10NUtils.Localize(string.Format("crafting_mat_name_{0:D4}", item.ItemId));
          str = str + colorTag + ChestDetailsScreen.BULLET + string.Format("{0} : {1} x{4} ({2} - {3})[-]\n", className, itemName, rarityName, levelText, L10NUtils.LocalizeNumber(item.Count));
        }
      }
      else if (item.Type == ItemType.ITEM)
      {
        string className = L10NUtils.Localize("chest_item_class");
        // ITEM entries read CommanderItemInfo.Set.Id, so that info must be filled in for them.
        string colorTag = Utilities.ItemSetTextColor(item.CommanderItemInfo.Set.Id);
        string itemName = L10NUtils.Localize(string.Format("crafting_item_name_{0:D4}", item.ItemId));
        string levelText = string.Format(L10NUtils.Localize("building_panel_district_level"), L10NUtils.LocalizeNumber(item.Level));
        string setName = L10NUtils.Localize(string.Format("crafting_sets_name_{0:D4}", item.CommanderItemInfo.Set.Id));
        str = str + colorTag + ChestDetailsScreen.BULLET + string.Format("{0} : {1} x{4} ({2} - {3})[-]\n", className, itemName, setName, levelText, L10NUtils.LocalizeNumber(item.Count));
      }
      else if (item.Type == ItemType.CHEST)
      {
        string className = L10NUtils.Localize("chest_chest_class");
        string title = string.IsNullOrEmpty(item.ChestTitle) ? className : item.ChestTitle;
        // A leading "#" is dropped, so "#ff8800" becomes the tag "[ff8800]". An empty colour falls
        // back to grey "[bbbbbb]".
        string colorTag = string.IsNullOrEmpty(item.ChestColor) ? "[bbbbbb]" : string.Format("[{0}]", (item.ChestColor.StartsWith("#") ? item.ChestColor.Substring(1) : item.ChestColor));
        str = str + colorTag + ChestDetailsScreen.BULLET + string.Format("{0} : {1} x{2}[-]\n", className, title, L10NUtils.LocalizeNumber(item.Count));
      }
    }
    return str;
  }

  /// <summary>
  /// The row is set up without a divider and as not selectable. Its buy delegate is replaced on
  /// every call, so only this screen's AttemptBuy receives the clicks.
  /// </summary>
  private void SetData(ChestDefinition chestDetails)
  {
    this._chestRow.Setup(chestDetails, false, false);
    this._chestRow.AttemptBuyChest = new ChestRow.BuyChestDelegate(this.AttemptBuy);
    string str = ChestDetailsScreen.GetFormatedChestData(chestDetails, true, true, true);
    this._text.gameObject.SetActive(true);
    this._text.text = str;
    this._textContainer.SetWidgetActive(this._text.gameObject, true);
    // An empty summary hides both the summary title and the summary text widgets.
    if (string.IsNullOrEmpty(chestDetails.Summary))
    {
      this._summaryText.text = string.Empty;
      this._textContainer.SetWidgetActive(this._summaryTitle.gameObject, false);
      this._textContainer.SetWidgetActive(this._summaryText.gameObject, false);
    }
    else
    {
      this._summaryText.gameObject.SetActive(true);
      this._summaryText.text = chestDetails.Summary;
      this._textContainer.SetWidgetActive(this._summaryText.gameObject, true);
    }
    this.StartCoroutine(this.RepositionOnNextFrame());
  }

  /// <summary>
  /// Waits frame by frame until the container is active in the hierarchy, then waits one more end
  /// of frame so widget sizes settle. It then repositions the column, resets the scroll and raises
  /// alpha to 1, undoing the 0.01 set in Setup.
  /// </summary>
  private IEnumerator RepositionOnNextFrame()
  {
    do
    {
      yield return new WaitForEndOfFrame();
    }
    while (!this._textContainer.gameObject.activeInHierarchy);
    yield return new WaitForEndOfFrame();
    this._textContainer.ForceReposition(true);
    this._dragPanel.ResetPosition();
    this._dragPanel.UpdateScrollbars(true);
    this._dragPanel.panel.alpha = 1f;
  }

  public void ResetGoldButton()
  {
    this._chestRow.ResetGoldButton();
  }

  /// <summary>
  /// Does nothing until Setup has supplied a callback.
  /// </summary>
  private void AttemptBuy(int chestId)
  {
    if (this._buyChestCallback == null)
      return;
    this._buyChestCallback(chestId);
  }

  public void Setup(ChestDefinition def, ChestRow.BuyChestDelegate del)
  {
    // Near-zero alpha hides the panel while the layout is still stale. RepositionOnNextFrame
    // brings it back.
    this._dragPanel.panel.alpha = 0.01f;
    this._buyChestCallback = del;
    // Clears any pending state left on the gold button by an earlier purchase attempt before new
    // data is shown.
    if ((Object) this._chestRow != (Object) null)
      this._chestRow.ResetGoldButton();
    this.SetData(def);
  }
}
