/*
 * Colors a group of labels and sprites plus one value label from a number: a negative value grays
 * out the group and shows a dash, zero shows in white, and a positive value uses the given loot
 * color.
 */
using UnityEngine;

using Belvevik.Shared.Utility.Locale;

public class SetGroupStateBehaviour : MonoBehaviour {
    public void SetGroupState(GameObject group, UILabel valueLabel, int value, Color lootColor) {
        Color finalColor = value > -1 ? Color.white : Color.gray;

        // The search includes the group's own transform but skips inactive children, so only
        // active widgets are recolored.
        foreach (Transform go in group.GetComponentsInChildren<Transform>()) {
            UILabel label = go.gameObject.GetComponent<UILabel>();
            if (label != null) {
                label.color = finalColor;
            }

            UISprite sprite = go.gameObject.GetComponent<UISprite>();
            if (sprite != null) {
                sprite.color = finalColor;
            }
        }

        if (value < 0) {
            valueLabel.color = Color.white;
            valueLabel.text = "-";
        }
        else {
            valueLabel.color = value > 0 ? lootColor : Color.white;
            valueLabel.text = L10NUtils.LocalizeNumber(value);
        }
    }
}
