/*
 * Shows one resource row of a battle report: an icon chosen once in Awake from the serialized
 * resource type, plus either an amount or a not-targeted label. SetData dims the icon for
 * untargeted resources, switches which label is visible, and colors the amount by success.
 */
using UnityEngine;

using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

public class BattleReportResourceTarget : MonoBehaviour {

    private static readonly string FOOD_ICON = "icon_28px_food";
    private static readonly string ORE_ICON = "icon_28px_ore";
    private static readonly string SILVER_ICON = "icon_28px_silver";
    private static readonly string STONE_ICON = "icon_28px_stone";
    private static readonly string TIMBER_ICON = "icon_28px_timber";
    private static readonly string WORKER_ICON = "icon_28px_workers";

    [SerializeField]
    private UISprite _icon;

    [SerializeField]
    private UILabel _resourceValue;

    [SerializeField]
    private UILabel _notTargetedLabel;

    [SerializeField]
    private ResourceTypes ResourceType;

    private void Awake() {
        // A resource type with no case here keeps whatever sprite the prefab already has.
        switch (ResourceType) {
            case ResourceTypes.FOOD:
                Utilities.ChangeSprite(_icon, FOOD_ICON);
                break;

            case ResourceTypes.ORE:
                Utilities.ChangeSprite(_icon, ORE_ICON);
                break;

            case ResourceTypes.SILVER:
                Utilities.ChangeSprite(_icon, SILVER_ICON);
                break;

            case ResourceTypes.STONE:
                Utilities.ChangeSprite(_icon, STONE_ICON);
                break;

            case ResourceTypes.TIMBER:
                Utilities.ChangeSprite(_icon, TIMBER_ICON);
                break;
        }

        // Offset label to center of grid
        _resourceValue.transform.localPosition = new Vector3(35f, -16f, -1f);
        // Both labels sit at the same spot because SetData keeps only one of them active.
        _notTargetedLabel.transform.localPosition = new Vector3(35f, -16f, -1f);
    }

    public void SetData(BattleReportResourceData data) {
        // Untargeted resources keep their icon at 15% opacity instead of hiding it.
        _icon.color = new Color(1f, 1f, 1f, data.targeted ? 1f : 0.15f);
        _notTargetedLabel.gameObject.SetActive(!data.targeted);
        _resourceValue.gameObject.SetActive(data.targeted);
        // The color is set even when the value label is hidden, so it is ready if a later call
        // shows it.
        _resourceValue.color = data.successful ? Utilities.KOTR_Green_Color : Utilities.KOTR_Red_Color;
        // Zero or negative amounts show the localized "none" text, e.g. 1200 shows a localized
        // number and 0 shows the none label.
        _resourceValue.text = (data.amount > 0) ? L10NUtils.LocalizeNumber(data.amount) : L10NUtils.Localize("battle_report_loot_none");
    }

}
