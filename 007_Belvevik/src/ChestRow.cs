/*
 * One chest entry in a list. Setup stores the definition, parses its colour and shows the title,
 * icon, gold price, special or normal layout and an expiry time refreshed each second. A gold
 * button click is passed out through AttemptBuyChest with ChestId. The row subscribes to the
 * static ChestEvents in Awake and unsubscribes in OnDestroy. It resets its gold button when its
 * own chest is bought, when the bought chest's definition is unknown, or when any purchase fails.
 * Hovering shows the selected background only when the row is selectable.
 */
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model.Items;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

[RequireComponent(typeof (UIEventListener))]
public class ChestRow : MonoBehaviour
{
  [SerializeField]
  private UISprite _icon;
  [SerializeField]
  private UISprite _glow;
  [SerializeField]
  private GameObject _specialOfferGroup;
  [SerializeField]
  private GameObject _normalGroup;
  [SerializeField]
  private UILabel _normalChestTitle;
  [SerializeField]
  private UILabel _specialChestTitle;
  [SerializeField]
  private UILabel _expiresTime;
  [SerializeField]
  private GameObject _ExpiresLabel;
  [SerializeField]
  private UISprite _divider;
  [SerializeField]
  private GameObject _selectedBg;
  [SerializeField]
  private PremiumButton _goldButton;
  public ChestRow.BuyChestDelegate AttemptBuyChest;
  private UIEventListener _eventListener;
  private bool _selectable = true;

  public ChestDefinition CurrentChestDefintion { get; protected set; }

  public int ChestId { get; protected set; }

  public void ResetGoldButton()
  {
    this._goldButton.ResetButton();
  }

  private void Awake()
  {
    // These static events keep a reference to the row, so OnDestroy has to remove the same
    // handlers.
    ChestEvents.OnChestBought += new ChestEvents.BoughtChestEvent(this.OnChestBought);
    ChestEvents.OnChestFailBought += new ChestEvents.VoidEvent(this.ResetGoldButton);
    this._eventListener = this.gameObject.GetComponent<UIEventListener>();
    // Removing before adding keeps a single hover handler registered.
    this._eventListener.onHover -= new UIEventListener.BoolDelegate(this.OnItemHover);
    this._eventListener.onHover += new UIEventListener.BoolDelegate(this.OnItemHover);
    this._selectedBg.SetActive(false);
    this._goldButton.PremiumButtonType = PremiumButton.ButtonType.Premium;
    this._goldButton.OnClick += new PremiumButton.OnPremiumButtonClick(this.BuyChest);
  }

  private void BuyChest(GameObject obj)
  {
    if (this.AttemptBuyChest == null)
      return;
    this.AttemptBuyChest(this.ChestId);
  }

  /// <summary>
  /// A null definition resets this row's gold button whatever its ChestId. Otherwise only the row
  /// whose ChestId matches resets.
  /// </summary>
  private void OnChestBought(ChestOrder order, ChestDefinition def)
  {
    if (def != null)
    {
      if (def.Id != this.ChestId)
        return;
      this.ResetGoldButton();
    }
    else
      this.ResetGoldButton();
  }

  private void OnDestroy()
  {
    // Unsubscribing here stops the static events from calling into a destroyed row. CancelInvoke
    // stops the per-second timer started by Setup.
    ChestEvents.OnChestBought -= new ChestEvents.BoughtChestEvent(this.OnChestBought);
    ChestEvents.OnChestFailBought -= new ChestEvents.VoidEvent(this.ResetGoldButton);
    this.CancelInvoke("UpdateTimeRemaining");
    this._eventListener.onHover -= new UIEventListener.BoolDelegate(this.OnItemHover);
  }

  private void OnItemHover(GameObject go, bool hover)
  {
    this._selectedBg.SetActive(hover && this._selectable);
  }

  public void SetClipping(UIPanel parentPanel)
  {
    this._goldButton.SetClippingPanel(parentPanel);
  }

  public void Setup(ChestDefinition def, bool hasDivider, bool selectable)
  {
    this.CurrentChestDefintion = new ChestDefinition(def);
    // def.Color must be non-null. With a leading "#", parsing starts at index 1, so "#ff8800" and
    // "ff8800" give the same colour.
    Color color = NGUITools.ParseColor(def.Color, def.Color.StartsWith("#") ? 1 : 0);
    this.Setup(def.Id, def.Title, def.Icon, def.Price, def.IsSpecial, def.TimeRemaining, color, hasDivider, selectable);
    // Cancelling first keeps repeated Setup calls from stacking timers. The first refresh comes
    // one second later.
    this.CancelInvoke("UpdateTimeRemaining");
    this.InvokeRepeating("UpdateTimeRemaining", 1f, 1f);
  }

  /// <summary>
  /// Reads TimeRemaining from the stored definition on every tick. The expiry label and time appear
  /// only while it is above zero.
  /// </summary>
  private void UpdateTimeRemaining()
  {
    if (this.CurrentChestDefintion != null && this.CurrentChestDefintion.TimeRemaining > 0L)
    {
      this._ExpiresLabel.SetActive(true);
      this._expiresTime.gameObject.SetActive(true);
      this._expiresTime.text = L10NUtils.LocalizeTime(this.CurrentChestDefintion.TimeRemaining, true);
    }
    else
    {
      this._ExpiresLabel.SetActive(false);
      this._expiresTime.gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// The expiry time shows only when expires is above zero. Special chests use the special group
  /// and also tint the expiry text. The icon falls back to "loot_crate_00" when the atlas has no
  /// sprite named spriteName.
  /// </summary>
  private void Setup(int chestId, string localizedName, string spriteName, int goldCost, bool isSpecial, long expires, Color color, bool hasDivider, bool selectable)
  {
    this._selectable = selectable;
    this.ChestId = chestId;
    this._goldButton.PremiumButtonType = PremiumButton.ButtonType.Premium;
    this._goldButton.PremiumValue = goldCost;
    if (expires > 0L)
    {
      this._expiresTime.gameObject.SetActive(true);
      this._expiresTime.text = L10NUtils.LocalizeTime(expires, true);
      this._ExpiresLabel.SetActive(true);
    }
    else
    {
      this._expiresTime.gameObject.SetActive(false);
      this._ExpiresLabel.SetActive(false);
    }
    if (isSpecial)
    {
      this._specialChestTitle.color = color;
      this._expiresTime.color = color;
      this._specialChestTitle.text = localizedName;
      this._specialOfferGroup.SetActive(true);
      this._normalGroup.SetActive(false);
    }
    else
    {
      this._normalChestTitle.color = color;
      this._normalChestTitle.text = localizedName;
      this._specialOfferGroup.SetActive(false);
      this._normalGroup.SetActive(true);
    }
    this._divider.gameObject.SetActive(hasDivider);
    if (this._icon.atlas.GetListOfSprites().Contains(spriteName))
      Utilities.ChangeSprite(this._icon, spriteName);
    else
      Utilities.ChangeSprite(this._icon, "loot_crate_00");
    this._glow.color = color;
  }

  public delegate void BuyChestDelegate(int chestId);
}
