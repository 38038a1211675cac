/*
 * Keeps a local copy of the player's defensive setup, taken from each Military model the server
 * pushes, and lets other code read it, change it and hear about changes. The constructor registers
 * a listener that replaces Defenses and DefensiveCommanders on every update and calls the
 * registered DefensesUpdated delegates when either looks different. Read methods map roster
 * positions to DistrictIndex names. Write methods post activate or deactivate requests through the
 * Dispatcher and raise CommanderEvents only when the server reports success. Both properties stay
 * null until the first Military update, so readers that touch them must run after it.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Exceptions;
using Belvevik.Kotr.Model;
using Belvevik.Server.Api;
using Belvevik.Server.Core;
using Belvevik.Server.Core.Utils;
using Belvevik.Server.Network;
using Newtonsoft.Json.Linq;

namespace Belvevik.Kotr.Service
{
    public class DefenseService : GSService
    {
        /// <summary>
        /// Multicast delegate holding every registered listener; it is null while nobody is
        /// registered, which NotifyModelChange checks before invoking it.
        /// </summary>
        private DefensesUpdated callback;

        public DefenseService(ServerContext ctx) : base(ctx)
        {
            // This listener is the only place Defenses and DefensiveCommanders are assigned.
            ctx.Api.Models.RegisterModelListener<Military>(MilitaryModelUpdateHandler);
        }

        public Defenses Defenses { get; private set; }

        private List<Commander> DefensiveCommanders { get; set; }

        #region Callback management

        private void MilitaryModelUpdateHandler(GSModel model)
        {
            var military = model as Belvevik.Kotr.Model.Military;
            // The previous values are saved before being overwritten so the new model can be
            // compared with the old one.
            var oldHash = Defenses;
            var OldCommanders = DefensiveCommanders;

            DefensiveCommanders = military.DefensiveCommanders;
            Defenses = military.Defenses;

            // A comparison happens only when both old values exist; otherwise this is the first
            // update, or an earlier update left one of them null.
            if (oldHash != null && OldCommanders != null)
            {
                // This flag becomes true when the lists differ in length, or when some old
                // commander fails Equals against any new commander. A true value leads to a
                // notification below.
                bool isEqualCommanders = false;

                if (OldCommanders.Count != DefensiveCommanders.Count)
                {
                    isEqualCommanders = true;
                }
                else
                {
                    foreach (var oldComm in OldCommanders)
                    {
                        foreach (var comm in DefensiveCommanders)
                        {
                            if (!oldComm.Equals(comm))
                            {
                                isEqualCommanders = true;
                                break;
                            }
                        }
                        if (isEqualCommanders)
                        {
                            break;
                        }
                    }
                }

                // Defenses is compared by reference only, so a new object with identical content
                // still counts as a change and notifies.
                if (!ReferenceEquals(oldHash, Defenses) || isEqualCommanders)
                {
                    NotifyModelChange();
                }
            }
            else
            {
                // On a first update, listeners are told only when at least one of the two values
                // arrived non-null.
                if (DefensiveCommanders != null || Defenses != null)
                {
                    NotifyModelChange();
                }
            }
        }

        public Dictionary<string, DistrictDefenseStats> GetDistrictsDefenceStats()
        {
            // The capacity comes from the commander count, but one entry is added per
            // DistrictIndex value. The capacity is 0 if no Military update has arrived yet.
            var districtDefenseStats = new Dictionary<string, DistrictDefenseStats>(DefensiveCommanders == null ? 0 : DefensiveCommanders.Count);
            // Wall hp and attack come from MilitaryService by district name; nothing here is
            // cached.
            MilitaryService militaryService = Services.GetService<MilitaryService>();

            // Each integer from 0 up to the number of DistrictIndex members is cast to the enum,
            // and its name is used as the key.
            for (int i = 0, j = System.Enum.GetValues(typeof(DistrictIndex)).Length; i < j; i++)
            {
                string key = ((DistrictIndex)i).ToString();

                var wallStats = new DistrictDefenseStats();
                wallStats.hp = militaryService.GetWallHp(key);
                wallStats.attack = militaryService.GetWallAttack(key);

                districtDefenseStats.Add(key, wallStats);
            }

            return districtDefenseStats;
        }

        public Dictionary<string, CommanderData> GetDefendingCommanders()
        {
            // A null or empty commander list gives an empty dictionary before Defenses is read at
            // all.
            if (DefensiveCommanders == null || DefensiveCommanders.Count == 0)
            {
                return new Dictionary<string, CommanderData>();
            }

            var models = new Dictionary<string, CommanderData>(DefensiveCommanders.Count);

            // The roster position is taken as the district, so slot i maps to the name of
            // (DistrictIndex)i. Slots holding id 0 are left out, so a roster of ids 5, 0, 7 yields
            // entries only for the members with values 0 and 2.
            for (int i = 0; i < Defenses.CommanderRoster.Count; i++)
            {
                int commanderId = Defenses.CommanderRoster[i].CommanderId;
                if (commanderId != 0)
                {
                    models.Add(((DistrictIndex)i).ToString(), Services.GetService<CommanderService>().GetCommander(commanderId));
                }
            }

            return models;
        }

        public void RemoveCommander(int commanderId)
        {
            // The deactivate request sends an array of ids, so the single id is wrapped in a list.
            var ids = new List<int>();
            ids.Add(commanderId);
            DeactivateCommanders(ids);
        }

        private void DeactivateCommanders(List<int> commanderIds)
        {
            var request =  Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.COMMANDER_DEACTIVATE);

            var data = new JsonNode(JsonNode.Type.OBJECT);
            var ids = JsonNode.arr;
            foreach (int id in commanderIds)
            {
                ids.Add(new JsonNode(new JValue(id)));
            }
            data.AddField("commander_ids", ids);
            data.AddField("defensive", true);

            request.Body = data.print();

            Dispatcher.DispatchRequest(request, (requestSuccessful) =>
                {
                    if (requestSuccessful)
                    {
                        // Only the first id of the list is reported in the event; RemoveCommander
                        // always passes exactly one.
                        CommanderEvents.TriggerCommanderDeactivated(commanderIds[0]);
                    } 
                    else 
                    {
                        LogUtils.LogWarning("Defense Service: Request to deactivate defensive commanders failed.");
                    }
                });
        }

        public void AssignCommander(int commanderId, string districtId)
        {
            var request =  Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.COMMANDER_ACTIVATE);
			
            var data = new JsonNode(JsonNode.Type.OBJECT);
            data.AddField("commander_id", commanderId);
            // An unknown district name throws InvalidDistrictException here, so the request is
            // never dispatched.
            data.AddField("slot_idx", ConvertDisrictIdToDistrictIndex(districtId));
            data.AddField("defensive", true);

            request.Body = data.print();

            Dispatcher.DispatchRequest(request, (requestSuccessful) =>
                {
                    if (requestSuccessful)
                    {
                        CommanderEvents.TriggerCommanderActivated(commanderId);
                    } 
                    else 
                    {
                        LogUtils.LogWarning("Commander Service: Request to activate defensive commander {0}  to district {1} failed.", commanderId, districtId);
                    }
                });
        }
        
        public string GetDefendingDistrictId(int commanderId)
        {            
            // FindIndex returns the first slot holding the id, or -1 when none does; the slot
            // position is then read as a DistrictIndex, as in GetDefendingCommanders.
            int index = Defenses.CommanderRoster.FindIndex((CommanderRosterSlot slot) => slot.CommanderId == commanderId);

            if (index == -1)
                return null;

            return System.Enum.GetName(typeof(DistrictIndex), (DistrictIndex)index);
        }

        private int ConvertDisrictIdToDistrictIndex(string districtId)
        {
            try
            {
                // Enum.Parse is case-sensitive here. A null id raises ArgumentNullException, a
                // subclass of ArgumentException, so it too becomes InvalidDistrictException.
                DistrictIndex districtIndex = (DistrictIndex)System.Enum.Parse(typeof(DistrictIndex), districtId);
                return (int) districtIndex;
            }
            catch (System.ArgumentException)
            {
                throw new InvalidDistrictException(districtId);
            }
        }

        public void AddDefensesUpdateCallback(DefensesUpdated callback)
        {
            this.callback -= callback;//just in case u add something that is already added...
            this.callback += callback;
        }

        public void RemoveDefensesUpdateCallback(DefensesUpdated callback)
        {
            this.callback -= callback;
        }

        private void NotifyModelChange()
        {
            if (callback != null)
            {
                // Delegates run synchronously inside the model listener, after both properties
                // already hold the new values.
                callback();
            }
        }

        #endregion
    }
}
