/*
 * Keeps chest definitions from three sources in separate id-keyed caches: chests in the player's
 * inventory, the live chest listing and tournament results. Requests go out as events on this
 * service's own EventBus, whose mapped commands contact the platform server. Responses are picked
 * up by one-shot handlers on the shared KotrContext bus, which remove themselves once they have
 * run. A live load replaces the live cache, then fetches any chests referenced inside live chests
 * that aren't cached yet, and marks live chests as loaded only after that second fetch succeeds.
 */
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model.Items;
using System.Collections.Generic;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Controller;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Utility;
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Api
{
    public class ChestService : Service.BaseService, IChestService
    {
        /// <summary>
        /// MinValue means live chests have never finished loading; HasLoadedLiveChests tests
        /// exactly that, and only the success path of LoadLiveChestDefinitions changes it.
        /// </summary>
        protected System.DateTime _lastLiveUpdateTime = System.DateTime.MinValue;
        /// <summary>
        /// Filled by LoadChestDefinitionsById, so it holds both inventory chests and chests nested
        /// inside live chests; entries are overwritten by id and never removed.
        /// </summary>
        private Dictionary<int, ChestDefinition> _userDefinitions;
        /// <summary>
        /// Cleared and refilled on each successful live response.
        /// </summary>
        private Dictionary<int, ChestDefinition> _liveDefinitions;
        /// <summary>
        /// Only added to or overwritten by tournament result responses, never cleared.
        /// </summary>
        private Dictionary<int, ChestDefinition> _tournamentDefinitions;

        public ChestService (Context.KotrContext context) : base (context)
        {
            _userDefinitions = new Dictionary<int, ChestDefinition> ();
            _liveDefinitions = new Dictionary<int, ChestDefinition> ();
            _tournamentDefinitions = new Dictionary<int, ChestDefinition> ();

            // One network context shared by both commands below.
            BaseCommand.BaseNetContext baseContext = new BaseCommand.BaseNetContext (context.RequestMaker, context.PlatformServicesServerAddress, context.ClientVersion);

            EventBus = new EventBus ();
            // Dispatching a BUY_CHESTS_REQUEST or GET_CHESTS_REQUEST event on this bus runs the
            // matching command.
            EventBus.MapCommand (EventTypes.BUY_CHESTS_REQUEST, new BuyChestCommand (baseContext, context.PlatformApiKey));
            EventBus.MapCommand (EventTypes.GET_CHESTS_REQUEST, new GetChestsCommand (baseContext, context.PlatformApiKey));

            // The same handler is mapped on the context and on this service's bus; because it
            // writes by id, receiving one response on both leaves the same cache.
            KotrContext.Instance.MapHandler (EventTypes.GET_TOURNAMENT_RESULTS_RESPONSE, OnTournamentsResultsResponse);

            EventBus.MapHandler (EventTypes.GET_TOURNAMENT_RESULTS_RESPONSE, OnTournamentsResultsResponse);

        }

        public Belvevik.RoboPuppy.EventBus EventBus { get; set; }

        public bool HasLoadedLiveChests {
            get { return _lastLiveUpdateTime != System.DateTime.MinValue; }
        }

        /// <summary>
        /// Inserts or replaces each tournament chest by id and keeps any earlier entries the
        /// response doesn't mention. The cast assumes the event is a
        /// GetTournamentResultsResponseEvent.
        /// </summary>
        private void OnTournamentsResultsResponse (Belvevik.RoboPuppy.Event evt)
        {
            Model.Platform.GetTournamentResultsResponseEvent response = (Model.Platform.GetTournamentResultsResponseEvent)evt;

            foreach (ChestDefinition definition in response.TournamentChests) {
                if (!_tournamentDefinitions.ContainsKey (definition.Id)) {
                    _tournamentDefinitions.Add (definition.Id, definition);
                } else {
                    _tournamentDefinitions [definition.Id] = definition;
                }
            }
        }

        /// <summary>
        /// Returns a new list, so sorting or editing it leaves the cache untouched; order follows
        /// PriorityOrder.
        /// </summary>
        public List<ChestDefinition> GetLiveChestDefinitions ()
        {
            List<ChestDefinition> list = new List<ChestDefinition> (_liveDefinitions.Values);
            list.Sort (PriorityOrder);
            return list;
        }

        /// <summary>
        /// Nulls sort first, then higher Priority before lower because y is compared to x: for
        /// x.Priority 5 and y.Priority 2, 2.CompareTo(5) is negative, so x comes first.
        /// </summary>
        public int PriorityOrder (ChestDefinition x, ChestDefinition y)
        {
            if (x == null) {
                if (y == null) {
                    return 0;
                } else {
                    return -1;
                }
            } else {
                if (y == null) {
                    return 1;
                } else {
                    return y.Priority.CompareTo (x.Priority);
                }
            }
        }

        /// <summary>
        /// The handler is mapped before dispatch so that a response delivered during Dispatch is
        /// still caught. It doesn't check which request triggered the response, so the first
        /// BUY_CHESTS_RESPONSE after mapping completes this call. Errors reach OnError with null
        /// rather than the server error.
        /// </summary>
        public void BuyChest (int chestId, CallbackContainer<ChestOrder> callbacks)
        {
            RoboEventHandler handler = null;
            handler = delegate (Belvevik.RoboPuppy.Event evt) {
                BuyChestResponse response = evt as BuyChestResponse;
                if (response.Error) {
                    callbacks.OnError (null);
                } else {
                    callbacks.OnSuccess (response.OrderDetails);
                }
                KotrContext.Instance.EventBus.UnmapHandler (EventTypes.BUY_CHESTS_RESPONSE, handler);
            };

            KotrContext.Instance.EventBus.MapHandler (EventTypes.BUY_CHESTS_RESPONSE, handler);
            EventBus.Dispatch (new BuyChest (chestId));
        }

        /// <summary>
        /// Collects the inventory chest ids that none of the three caches knows. With no inventory,
        /// or nothing missing, it succeeds at once with the combined map; otherwise it fetches the
        /// missing ids.
        /// </summary>
        public void LoadUserChestDefinitions (
            CallbackContainer<Dictionary<int, ChestDefinition>> callbacks)
        {
            PlayerInventory inventory = KotrContext.Instance.ServerContext.Api.Models.FetchModel<PlayerInventory> ();

            List<int> chestsToLoad = new List<int> ();
            if (inventory != null) {
                foreach (Chest chest in inventory.Chests) {
                    ChestDefinition definition = GetChestDefinition (chest.Id);
                    if (definition == null) {
                        chestsToLoad.Add (chest.Id);
                    }
                }
            }

            if (chestsToLoad.Count > 0) {
                LoadChestDefinitionsById (chestsToLoad, callbacks);
            } else {
                callbacks.OnSuccess (GetCombinedDefinitions ());
            }
        }

        /// <summary>
        /// A null or empty id list succeeds immediately without a request; fetched definitions go
        /// into the user cache, and the callback gets the combined map.
        /// </summary>
        private void LoadChestDefinitionsById (List<int> chestsToLoad, CallbackContainer<Dictionary<int, ChestDefinition>> callbacks)
        {
            if (chestsToLoad == null || chestsToLoad.Count == 0) {
                callbacks.OnSuccess (GetCombinedDefinitions ());
                return;
            }

            GetChestsEvent evt = new GetChestsEvent ("en", chestsToLoad);
            // Saved so the handler can match the response's Trigger and skip responses to other
            // GET_CHESTS requests, such as a concurrent live load.
            string eventId = evt.ID;

            RoboEventHandler handler = null;
            handler = delegate (Belvevik.RoboPuppy.Event evt2) {
                GetChestsResponseEvent responseEvt = evt2 as GetChestsResponseEvent;

                // Ignore from a previous event
                if (!responseEvt.Trigger.ID.Equals (eventId))
                    return;

                // The handler is still unmapped after an error, so a retry must call again.
                if (responseEvt.Error) {
                    callbacks.OnError (null);
                } else {
                    foreach (ChestDefinition definition in responseEvt.Chests) {
                        _userDefinitions [definition.Id] = definition;
                    }
                    callbacks.OnSuccess (GetCombinedDefinitions ());
                }
                KotrContext.Instance.EventBus.UnmapHandler (EventTypes.GET_CHESTS_RESPONSE, handler);
            };
            KotrContext.Instance.EventBus.MapHandler (EventTypes.GET_CHESTS_RESPONSE, handler);
            EventBus.Dispatch (evt);
        }

        /// <summary>
        /// Requests every live chest (no id list). On success the live cache is replaced, nested
        /// chests are loaded, and only then do callers get the response's chest list.
        /// </summary>
        public void LoadLiveChestDefinitions (CallbackContainer<List<ChestDefinition>> callbacks)
        {
            GetChestsEvent evt = new GetChestsEvent ("en");
            string eventId = evt.ID;

            RoboEventHandler handler = null;
            handler = delegate (Belvevik.RoboPuppy.Event evt2) {
                GetChestsResponseEvent castEvt = evt2 as GetChestsResponseEvent;

                // Ignore from a previous event
                if (!castEvt.Trigger.ID.Equals (eventId))
                    return;

                if (castEvt.Error) {
                    callbacks.OnError (null);
                } else {
                    // Clear what's there if any
                    _liveDefinitions.Clear ();

                    // Store in local cache
                    foreach (ChestDefinition definition in castEvt.Chests) {
                        // Written by id, so a duplicate id in the response keeps the later
                        // definition.
                        _liveDefinitions [definition.Id] = definition;
                    }

                    // Find dynamic or nested chests not already loaded
                    List<int> chestsToLoad = GetNestedChestIds ();

                    // Load the chests and set the last update time for the live chests only after they're all loaded
                    LoadChestDefinitionsById (chestsToLoad,
                        new CallbackContainer<Dictionary<int, ChestDefinition>> (
                            delegate (Dictionary<int, ChestDefinition> chestDefs) {
                                // Set only here, after nested chests loaded, so
                                // HasLoadedLiveChests stays false if that step fails.
                                _lastLiveUpdateTime = KotrContext.Instance.DateTimeFactory.UtcNow;
                                // Sorts the response list in place, giving callers the same order
                                // as GetLiveChestDefinitions.
                                castEvt.Chests.Sort (PriorityOrder);
                                callbacks.OnSuccess (castEvt.Chests);
                            },
                            delegate(Belvevik.Server.Api.GSError error) {
                                // Unlike the first error branch, this passes the nested load's
                                // error through.
                                callbacks.OnError (error);
                            })
                    );
                }
                // Runs right after the nested request is dispatched, not after it completes. Until
                // then the nested response can reach this handler too, but its trigger id differs,
                // so it returns early.
                KotrContext.Instance.EventBus.UnmapHandler (EventTypes.GET_CHESTS_RESPONSE, handler);
            };

            KotrContext.Instance.EventBus.MapHandler (EventTypes.GET_CHESTS_RESPONSE, handler);
            EventBus.Dispatch (evt);
        }

        /// <summary>
        /// Scans the dynamic item choices and the static items of each live chest for CHEST-type
        /// items with no cached definition. An id referenced twice is listed twice. Chests loaded
        /// this way go to the user cache and are not scanned in turn.
        /// </summary>
        private List<int> GetNestedChestIds ()
        {
            List<int> chestIds = new List<int> ();
            foreach (ChestDefinition chestDefinition in _liveDefinitions.Values) {
                foreach (ItemChoice itemchoice in chestDefinition.DynamicItems) {
                    foreach (ChestItem chestItem in itemchoice.AvailableItems) {
                        if (chestItem.Type == ItemType.CHEST && GetChestDefinition (chestItem.ItemId) == null) {
                            chestIds.Add (chestItem.ItemId);
                        }
                    }
                }

                foreach (ChestItem chestItem in chestDefinition.StaticItems) {
                    if (chestItem.Type == ItemType.CHEST && GetChestDefinition (chestItem.ItemId) == null) {
                        chestIds.Add (chestItem.ItemId);
                    }
                }
            }
            return chestIds;
        }

        // Prioritize the live ones if there are duplicates
        private Dictionary<int, ChestDefinition> GetCombinedDefinitions ()
        {
            // Loop order sets precedence, tournament then user then live, each overwriting the
            // last: an id present in the user and live caches ends up with the live definition.
            Dictionary<int, ChestDefinition> chests = new Dictionary<int, ChestDefinition> ();
            foreach (int id in _tournamentDefinitions.Keys) {
                chests [id] = _tournamentDefinitions [id];
            }
            foreach (int id in _userDefinitions.Keys) {
                chests [id] = _userDefinitions [id];
            }
            foreach (int id in _liveDefinitions.Keys) {
                chests [id] = _liveDefinitions [id];
            }

            return chests;
        }

        /// <summary>
        /// Lookup order is user, live, tournament, so for an id cached in both user and live this
        /// returns the user entry, unlike GetCombinedDefinitions. Null means no cache knows the id,
        /// which callers treat as needing a load.
        /// </summary>
        public ChestDefinition GetChestDefinition (int chestId)
        {
            if (_userDefinitions.ContainsKey (chestId)) {
                return _userDefinitions [chestId];
            } else if (_liveDefinitions.ContainsKey (chestId)) {
                return _liveDefinitions [chestId];
            } else if (_tournamentDefinitions.ContainsKey (chestId)) {
                return _tournamentDefinitions [chestId];
            }

            return null;
        }
    }
}
