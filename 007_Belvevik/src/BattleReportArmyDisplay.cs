/*
 * Fills a battle report's commander and troop grids with newly instantiated status buttons, then
 * re-lays out the scrollable panel holding them. SetData starts the SetDataImpl coroutine, which
 * waits for a frame end between clearing old children, creating new ones, repositioning the grids
 * and resetting the draggable panel, so each stage sees the previous stage applied. SetAtlas
 * points every active commander and troop button at one atlas; the coroutine calls it with null
 * before destroying the old buttons. Unit names and troop-type text come from localization keys,
 * with separate keys for PvE.
 */
using System.Collections; 
using System.Collections.Generic;

using UnityEngine;

using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

public class BattleReportArmyDisplay : MonoBehaviour {

    [SerializeField]
    private UIGrid _commandersGrid;

    [SerializeField]
    private UIGrid _troopsGrid;

    [SerializeField]
    private UIPanel _dragPanel;

    public void SetData(UIAtlas atlas, Dictionary<int, BattleCommander> commanders, List<UnitSlot> units,
                        bool showXP, float cooldownXPMod, bool isPve = false) {
        // Returns at once; the grids are filled over several frames, so callers must not read them
        // right after this call.
        StartCoroutine(SetDataImpl(atlas, commanders, units, showXP, cooldownXPMod, isPve));
    }

    public void SetAtlas(UIAtlas atlas) {
        // No include-inactive flag is passed, so only active buttons are updated.
        StatusButton[] buttons = _commandersGrid.GetComponentsInChildren<StatusButton>();
        foreach (StatusButton button in buttons) {
            button.CommanderAtlas = atlas;
        }

        CommanderTroopButton[] tbuttons = _troopsGrid.GetComponentsInChildren<CommanderTroopButton>();
        foreach (CommanderTroopButton tbutton in tbuttons) {
            tbutton.TroopAtlas = atlas;
            // Troop buttons carry both a troop atlas and, on their StatusButton, a commander
            // atlas; both must be set.
            tbutton.GetComponent<StatusButton>().CommanderAtlas = atlas;
        }
    }

    private string GetUnitName(int id, bool isPve) {
        if (isPve) {
            // The key is built by appending the id, e.g. id 7 in PvE gives "unit_ORC_short_7".
            return L10NUtils.Localize("unit_ORC_short_" + id);
        }
        return L10NUtils.Localize("unit_TRINITY_UNIT_short_" + id); 
    }

    public IEnumerator SetDataImpl(UIAtlas atlas, Dictionary<int, BattleCommander> commanders, List<UnitSlot> units,
                                   bool showXP, float cooldownXPMod, bool isPve) {
        yield return new WaitForEndOfFrame();
            
        // Clears atlas references on the old buttons before they are destroyed.
        SetAtlas(null);

        if (_commandersGrid.transform.childCount > 0) {
            foreach (Transform child in _commandersGrid.transform) {
                // Destroy takes effect at the end of the frame, so removing children while
                // iterating the transform does not disturb the loop.
                Destroy(child.gameObject);
            }
        }

        if (_troopsGrid.transform.childCount > 0) {
            foreach (Transform child in _troopsGrid.transform) {
                Destroy(child.gameObject);
            }
        }
            
        _commandersGrid.repositionNow = true;
        _troopsGrid.repositionNow = true;

        // This wait lets the destroyed children leave the grids before new buttons are added.
        yield return new WaitForEndOfFrame();

        //*** COMMANDERS
        foreach (KeyValuePair<int, BattleCommander> commander in commanders) {
            // Each commander gets its own button instantiated from the named prefab and parented
            // under the grid.
            GameObject cItem = Utilities.InstantiatePrefab("SmallCommanderStatusButton", _commandersGrid.gameObject, true);

            CommanderStateView cSV = cItem.GetComponent<CommanderStateView>();
            cSV.GetComponent<StatusButton>().CommanderAtlas = atlas;
            cSV.SetData(commander.Key, commander.Value.PercentageInjured, isPve);
            cSV.SetKillStreakState(commander.Value.StreakGained, commander.Value.StreakLost);

            // Shows the level & xp text under icon
            CommanderBottom bottom = cSV.gameObject.GetComponent<CommanderBottom>();
            int newLevel = commander.Value.Level;

            // A level below 1 hides the level text, e.g. level 0 shows no number.
            if (newLevel < 1) {
                bottom.ShowLevel(false);
            }
            else {
                bottom.SetLevel(L10NUtils.LocalizeNumber(commander.Value.Level));
                bottom.ShowLevel(true);
            }

            // XP text needs both the caller's flag and a non-negative gain; a gain of 0 still
            // shows "0".
            bool showXPForCommander = (showXP && commander.Value.ExpGained >= 0);
            if (showXPForCommander) {
                string coloredXP;
                // A modifier below 1 shows the gain in red with an asterisk, e.g. 0.5 is red and
                // 1.0 is green.
                if (cooldownXPMod < 1f) {
                    coloredXP = string.Format("{0}{1}*[-]", 
                                               Utilities.COLOR_KOTR_Red,
                                               string.Format(L10NUtils.Localize("xp_gained_label"), 
                                                             L10NUtils.LocalizeNumber(commander.Value.ExpGained)));
                } 
                else {
                    coloredXP = string.Format("{0}{1}[-]", 
                                               Utilities.COLOR_KOTR_Green,
                                               string.Format(L10NUtils.Localize("xp_gained_label"), 
                                                             L10NUtils.LocalizeNumber(commander.Value.ExpGained)));
                }
                cSV.SetXPGained(coloredXP);
            }
            else {
                cSV.SetXPGained(string.Empty);
            }

            StatusButton btn = cSV.GetComponent<StatusButton>();
            // PercentageInjured is a fraction: 1 or more marks the commander out of action, and
            // any value above 0 adds the overlay, e.g. 0.25 shows the overlay and 25% progress but
            // not out of action.
            btn.EnableOutOfActionSprite(commander.Value.PercentageInjured >= 1f);
            btn.EnableOverlaySprite(commander.Value.PercentageInjured > 0f);
            btn.Progress = commander.Value.PercentageInjured;
            btn.SetProgressColor(Utilities.KOTR_Red_Color);
        }

        //*** UNITS
        foreach (UnitSlot unit in units) {
            GameObject tItem = Utilities.InstantiatePrefab("SmallTroopStatusButton", _troopsGrid.gameObject, true);

            CommanderTroopButton cTB = tItem.GetComponent<CommanderTroopButton>();
            cTB.TroopAtlas = atlas;
            cTB.GetComponent<StatusButton>().CommanderAtlas = atlas;

            // Enable clipping on each panel of a troop button for the spring panel. This enables
            // the Battle Report scroll panel to only show the items in the grid that are within the
            // scroll panel.
            UIPanel buttonPanel = cTB.GetComponent<UIPanel>();
            buttonPanel.cascadeClipping = true;
            buttonPanel.parentClippingPanel = _dragPanel;

            // Hero/troop icon
            if (isPve) {
                // PvE sprites also need the troop type; otherwise the unit id alone picks the
                // sprite.
                cTB.SetOrcTroopSprite(unit.UnitId, unit.TroopType, true);
            }
            else {
                cTB.SetTroopSprite(unit.UnitId, true);
            }
            cTB.SetTroopCount(unit.Count);

            // Troops still in the same state will give us 0% shade
            cTB.SetProgress(unit.InjuredPercentage);
            // The overlay follows the injured count, while the shade follows the injured
            // percentage.
            cTB.EnableOverlaySprite(unit.Injured != 0);
            cTB.EnableOutOfActionSprite(unit.IsOutOfAction);

            cTB.SetText(GetUnitName(unit.UnitId, isPve), L10NUtils.Localize("troop_type_" + unit.TroopType));
        }

        // Waiting a frame lets the new buttons exist before the grids reposition them.
        yield return new WaitForEndOfFrame();

        _commandersGrid.repositionNow = true;
        _troopsGrid.repositionNow = true;

        _dragPanel.Refresh();

        // Another frame passes after the refresh so the reset scroll position and scrollbar bounds
        // use the final layout.
        yield return new WaitForEndOfFrame();

        UIDraggablePanel dp = _dragPanel.GetComponent<UIDraggablePanel>();
        dp.ResetPosition();
        dp.UpdateScrollbarsRecalcBounds();
    }
}
