/*
 * Switches the preference store to the selected account and writes a default for each listed
 * preference that has no stored value, once per reset cycle. Audio, zoom and UI-scaling defaults
 * use the helpers that pass false to UserPrefs. The notification, confirmation and screen toggles
 * use the helper that passes true. Values already stored are never overwritten.
 */
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    public class SetupUserPreferencesTreeNode : IBehaviourTreeNode
    {
        private bool _started;
        private DynamicLoadingNGUIMediator _manager;
        public SetupUserPreferencesTreeNode(DynamicLoadingNGUIMediator manager)
        {
            _manager = manager;
        }

        /// <summary>
        /// Writes only when HasKey finds no entry, so a value the player already changed survives;
        /// for example, zoom sensitivity gets 0.5 only when no value is stored yet.
        /// </summary>
        private void SetDefaultSystemPref(string key, float value)
        {
            if (!UserPrefs.HasKey(key, false))
            {
                UserPrefs.SetFloat(key, value, false);
            }
        }
        private void SetDefaultSystemPrefInt(string key, int value)
        {
            if (!UserPrefs.HasKey(key, false))
            {
                UserPrefs.SetInt(key, value, false);
            }
        }

        private void SetDefaultPref(string key, bool value)
        {
            if(!UserPrefs.HasKey(key,true))
            {
                UserPrefs.SetBool(key, value, true);
            }
        }

        public Belvevik.Kotr.Utility.BehaviourTree.BehaviourState Update()
        {
            if (!_started)
            {
                //change our prefs
                UserPrefs.ChangeCurrentAccount(_manager.AccountInfo.InstanceAccountId);

                SetDefaultSystemPref(UserPrefs.KEY_VOLUME_MUSIC, 1);
                SetDefaultSystemPref(UserPrefs.KEY_VOLUME_SOUND, 1);
                SetDefaultSystemPref(UserPrefs.KEY_ZOOM_SENSITIVITY, 0.5f);
                SetDefaultSystemPrefInt(UserPrefs.KEY_UI_SCALING, 0);
                
                SetDefaultPref(UserPrefs.KEY_PUSH_NOTIFICATIONS, true);
                SetDefaultPref(UserPrefs.KEY_BUILDER_LN, true);
                SetDefaultPref(UserPrefs.KEY_RECRUITER_LN, true);
                SetDefaultPref(UserPrefs.KEY_RESEARCHER_LN, true);
                SetDefaultPref(UserPrefs.KEY_DEFENSE_REPORTS, true);
                SetDefaultPref(UserPrefs.KEY_GOLD_CONFIRM, true);
                SetDefaultPref(UserPrefs.KEY_CONFIRM_LOOT_SLOTS, true);
                SetDefaultPref(UserPrefs.KEY_CONFIRM_DISCARD_LOOT, true);

                SetDefaultPref("settlement_animations", true);
                SetDefaultPref("GameNewsScreen", true);
                SetDefaultPref("LoginDefenseReportScreen", true);
                SetDefaultPref("battle_complete", true);
                SetDefaultPref("scout_spotted", true);
                SetDefaultPref("upgrade_complete", true);
                SetDefaultPref("military_spawn", true);
                SetDefaultPref("equipment_researched", true);
                SetDefaultPref("item_researched", true);
                
                // Latched so repeated ticks skip the writes and just succeed. ResetState clears
                // it, and a rerun only fills keys that are still missing.
                _started = true;
            }

            return Belvevik.Kotr.Utility.BehaviourTree.BehaviourState.BTN_SUCCESS;
        }

        public void ResetState()
        {
            _started = false;
        }
    }
}
