/*
 * Mediator for the military district's keep menu that refreshes two displays on each periodic
 * update: the total troop count and whether a defending commander is assigned to the keep.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;

namespace Belvevik.Kotr.View.Settlement.Mediators
{
    public class MilitaryDistrictMediator : DistrictMediator
    {

        private KeepMediatedUi _ui;
        private KeepDistrictMenu _keepDistrictMenu;


        /// <summary>
        /// The spawner id is passed to the base class as the district id.
        /// </summary>
        public MilitaryDistrictMediator(string spawnerId, KeepMediatedUi ui) : base(spawnerId, ui)
        {
            _ui = ui;
            _keepDistrictMenu = (KeepDistrictMenu)_ui.GetMenu();
        }

        public override void PeriodicUpdate()
        {
            int numTroops = 0;
            // Adds up the troops in every unlocked commander's army slots, skipping slots whose
            // UnitId is 0. Example: slots holding 10 and 5 units plus one empty slot add 15; the
            // pooled troops are then added to that total.
            foreach (CommanderData data in CommanderService.GetAllCommanders(CommanderSpec.Platform.ALL))
            {             
                if (!data.IsLocked)
                {
                    foreach (UnitSlot slot in data.Commander.Army.TroopSlots)
                    {
                        if (slot.UnitId != 0)
                        {
                            numTroops += slot.Count;
                        }
                    }
                }
            }

			_keepDistrictMenu.SetTotalNumberToops (MilitaryService.GetTotalPooledTroops () + numTroops);

            // Determine whether or not the defense commander should be displayed.
            bool showDefenseCommander = false;
            Dictionary<string, CommanderData> defenseCommanders = DefenseService.GetDefendingCommanders();
            // The defender is looked up under the fixed key "KEEP". A null dictionary counts as
            // having no defender.
            if (defenseCommanders != null && defenseCommanders.ContainsKey("KEEP"))
            {
                showDefenseCommander = true;
            }

            _keepDistrictMenu.ShowDefended(showDefenseCommander);
        }


    }
}
