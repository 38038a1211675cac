/*
 * Shows one troop slot as either a locked view with its unlock level or a normal view. In the
 * normal view, a slot with a non-zero unit id shows the troop image, injury and out-of-action
 * overlays, name, count and a unit type icon; any other slot shows a grey add prompt. Clicks on
 * the inner button are raised again through onClick with this button's GameObject. TroopId keeps
 * the unit id last shown, or 0.
 */
using System;
using Belvevik.Kotr.Services;
using Belvevik.Shared.UI;
using Belvevik.Shared.UI.API;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;
using Belvevik.Kotr.Model;

public class TroopGridButton : MediatedUi {
   private static string UNIT_TYPE_ICON_PREFIX = "icon_16px_{0}";

   public int TroopId { get; protected set; }
   [SerializeField]
   private GameObject _lockedView;
   [SerializeField]
   private UILabel _lockedLevelLabel;

   [SerializeField]
   private GameObject _normalView;
   [SerializeField]
   private UIImageButton _troopButton;

   [SerializeField]
   private UISprite _troopSprite;
   [SerializeField]
   private UISprite _injuredSprite;
   [SerializeField]
   private UISprite _outOfActionSprite;
   [SerializeField]
   private UISprite _addSprite;

   [SerializeField]
   private UILabel _troopName;
   [SerializeField]
   private UILabel _troopCount;
   [SerializeField]
   private UISprite _typeIcon;   

   /// <summary>
   /// The atlas is stored on the troop sprite, so setting it changes where troop_slot_ sprites are
   /// looked up.
   /// </summary>
   public UIAtlas TroopSlotAtlas {
      get {
         return _troopSprite.atlas;
      }
      set {
         _troopSprite.atlas = value;
      }
   }
   protected override void Awoken() {
      base.Awoken();
      UIEventListener.Get(_troopButton.gameObject).onClick += HandleTroopClick;
   }

   public UIEventListener.VoidDelegate onClick;

   private void HandleTroopClick(GameObject go) {
      if (onClick != null) {
         onClick(gameObject);
      }
   }

   public void SetTroopData(UnitSlot slot, int unlockedAtLevel, bool isInteractable) {
      // Any level above 0 locks the slot. A level of 0 or below, such as the -1 that TroopGrid
      // passes for unlocked slots, shows the normal view.
      if (unlockedAtLevel > 0) {
         _lockedView.SetActive(true);
         _normalView.SetActive(false);
         _lockedLevelLabel.text = L10NUtils.LocalizeNumber(unlockedAtLevel);
      }
      else {
         _lockedView.SetActive(false);
         _normalView.SetActive(true);
         _troopButton.isEnabled = isInteractable;
         if (slot != null && slot.UnitId != 0) {
            TroopId = slot.UnitId;
            _troopSprite.gameObject.SetActive(true);
            Utilities.ChangeSprite(_troopSprite, "troop_slot_" + slot.UnitId);
            _injuredSprite.gameObject.SetActive(slot.Injured > 0);
            // The height scales 135 pixels by the injured share and is truncated, so 0.5 gives 67.
            _injuredSprite.height = (int)(135 * slot.InjuredPercentage);
            _outOfActionSprite.gameObject.SetActive(slot.IsOutOfAction);
            _addSprite.gameObject.SetActive(false);

            _troopName.color = Color.white;
            _troopName.text = GetTroopName();

            _troopCount.gameObject.SetActive(true);
            _troopCount.text = L10NUtils.LocalizeNumber(slot.Count);

            Belvevik.Kotr.Model.UnitSpec.UnitType troopType = MilitaryService.GetUnitSpec(slot.UnitId).EnumType;
            // Cavalry and chariot units are shown with the infantry type icon.
            troopType =  (troopType == UnitSpec.UnitType.CAVALRY || troopType == UnitSpec.UnitType.CHARIOT) ? UnitSpec.UnitType.INFANTRY : troopType; // see issue 8805 for reason

            _typeIcon.gameObject.SetActive(true);
            // The sprite name is the prefix filled with the lowercased type, for example
            // icon_16px_infantry.
            Utilities.ChangeSprite(_typeIcon, string.Format(UNIT_TYPE_ICON_PREFIX, troopType.ToString().ToLower()));

            // If the atlas has the sprite, the icon is sized to the sprite's outer size rounded
            // up. Otherwise it falls back to the infantry icon, and keeps its old size if that
            // sprite is missing too.
            if (_typeIcon.atlas.GetSprite(_typeIcon.spriteName) != null) {
               _typeIcon.width = Mathf.CeilToInt(_typeIcon.atlas.GetSprite(_typeIcon.spriteName).outer.width);
               _typeIcon.height = Mathf.CeilToInt(_typeIcon.atlas.GetSprite(_typeIcon.spriteName).outer.height);
            }
            else {
               _typeIcon.spriteName = string.Format(UNIT_TYPE_ICON_PREFIX, UnitSpec.UnitType.INFANTRY.ToString().ToLower());
               if (_typeIcon.atlas.GetSprite(_typeIcon.spriteName) != null) {
                  _typeIcon.width = Mathf.CeilToInt(_typeIcon.atlas.GetSprite(_typeIcon.spriteName).outer.width);
                  _typeIcon.height = Mathf.CeilToInt(_typeIcon.atlas.GetSprite(_typeIcon.spriteName).outer.height);
               }
            }
         }
         else {
            TroopId = 0;
            _troopSprite.gameObject.SetActive(false);
            _injuredSprite.gameObject.SetActive(false);
            _outOfActionSprite.gameObject.SetActive(false);
            _addSprite.gameObject.SetActive(true);
            _typeIcon.gameObject.SetActive(false);
            _troopCount.gameObject.SetActive(false);
            _troopName.color = Utilities.KOTR_LightGrey_Color;
            _troopName.text = L10NUtils.Localize("commanders_add_troops");
         }
      }
   }

   public string GetTroopName() {
      // The name key ends in the unit id, so each unit needs its own localized entry.
      return L10NUtils.Localize("unit_TRINITY_UNIT_short_" + TroopId);
   }
}
