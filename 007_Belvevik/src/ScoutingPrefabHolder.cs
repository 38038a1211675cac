/*
 * Exposes a send-scout button, a toggle and four scouting labels as public fields, and has no
 * behaviour of its own.
 */
using UnityEngine;

public class ScoutingPrefabHolder : MonoBehaviour
{
    public UINetworkImageButton SendScoutButton;
    public RadioButton ShowScoutInfoButton;

    public UILabel ScoutTextLabel;
    public UILabel LastScoutedLabel;
    public UILabel WasDetectedLabel;
    public UILabel DetectionChanceLabel;
}
