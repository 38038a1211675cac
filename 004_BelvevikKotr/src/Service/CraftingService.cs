/*
 * Keeps the client's crafting state and sends crafting actions to the game server. The constructor
 * registers listeners that store the latest Blacksmith, PlayerInventory, CraftingModel and
 * TaskQueue models in properties. Updates to the blacksmith, inventory or task queue clear both
 * recipe caches, and an inventory update also refreshes commander loot slots and may reload chest
 * definitions. Query methods read those properties and the static crafting config, so the matching
 * model must have arrived first. Each action method builds a JSON body, sends it through
 * Dispatcher, and reports success or a logged FetchError keyed by the request Uid through its
 * CallbackContainer.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Utility;
using Belvevik.Server.Api;
using Belvevik.Server.Core;
using Belvevik.Server.Core.Utils;
using Belvevik.Server.Network;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belvevik.Kotr.Service
{
    public class CraftingService : GSService
    {
        public static string HARVEST_DROP = "harvest";
        /// <summary>
        /// Sent as the drop_type field by CollectCommanderLoot.
        /// </summary>
        public static string COMMANDER_DROP = "commander";

        public CraftingModel CraftingModel { get; private set; }
        public Blacksmith Blacksmith { get; private set; }
        public PlayerInventory PlayerInventory { get; private set; }
        /// <summary>
        /// Keys are commander ids as strings, which is why GetLootSlots calls ToString on the int
        /// id. This is replaced from PlayerInventory on every inventory update.
        /// </summary>
        public Dictionary<string, LootSlots> CommanderLootSlots { get; private set; }
        public TaskQueue PendingTasks { get; private set; }

        /// <summary>
        /// Keyed by item spec id and filled only by GetRecipeView, always with level 1 recipes.
        /// GetRecipe builds its own recipe and does not read or write this cache.
        /// </summary>
        private Dictionary<int, Recipe> _cachedRecipes = new Dictionary<int, Recipe>();
        /// <summary>
        /// Lookups match filters through RecipeFilter's Equals and GetHashCode, so a cached view is
        /// found only for a filter that compares equal.
        /// </summary>
        private Dictionary<RecipeFilter, RecipeView> _cachedRecipeViews = new Dictionary<RecipeFilter, RecipeView>();
        /// <summary>
        /// Keyed by chest Uuid. It holds only inventory chests whose definition was found in the
        /// last successful definition load.
        /// </summary>
        private Dictionary<string, Chest> _purchasedChests;
        /// <summary>
        /// Multicast delegate invoked with true after chest definitions load and with false when
        /// the load fails.
        /// </summary>
        private ChestDefinitionStatus _chestDefinitionCallback;

        /// <summary>
        /// Each property stays null until its model is first delivered to the matching listener.
        /// </summary>
        public CraftingService(ServerContext ctx): base(ctx)
        {
            _purchasedChests = new Dictionary<string, Chest>();
            Models.RegisterModelListener<Blacksmith>(BlacksmithModelUpdateHandler);
            Models.RegisterModelListener<PlayerInventory>(InventoryUpdateHandler);
            Models.RegisterModelListener<CraftingModel>(CraftingStaticModelUpdateHandler);
            Models.RegisterModelListener<TaskQueue>(PendingTaskUpdateHandler);
        }

        private void PendingTaskUpdateHandler(GSModel model)
        {
            // The recipes built by GetRecipeView hold the task queue object, so a new queue makes
            // them stale and both caches are dropped.
            PendingTasks = model as TaskQueue;
            _cachedRecipes.Clear();
            _cachedRecipeViews.Clear();
        }

        private void BlacksmithModelUpdateHandler(GSModel model)
        {
            Blacksmith = model as Blacksmith;
            // Recipes are built from Blacksmith data, so both caches are cleared together.
            // Otherwise views would keep recipes for sets that are no longer available. Inventory
            // and task updates clear them too, so cached recipes use the current inventory and
            // task objects.
            _cachedRecipes.Clear(); // invalidate the cached recipes if we have new @blacksmith info
            _cachedRecipeViews.Clear();
        }

        private void CraftingStaticModelUpdateHandler(GSModel model)
        {
            // Source of the spec dictionaries read by GetMaxRefineLevel, GetItemSet, GetItemSpec,
            // GetRecipe and GetRecipeView.
            CraftingModel = model as CraftingModel;
        }

        private void InventoryUpdateHandler(GSModel model)
        {
            PlayerInventory = model as PlayerInventory;
            _cachedRecipes.Clear();
            _cachedRecipeViews.Clear();
            // Assumes the update carries a PlayerInventory, since the property is dereferenced
            // right after the cast.
            CommanderLootSlots = PlayerInventory.CommanderLootSlots;
            // LoadChestData compares PlayerInventory.Chests with _purchasedChests, so it must run
            // after PlayerInventory is assigned above.
            LoadChestData();
        }

        /// <summary>
        /// Returns the smallest RentalTimeRemaining among slots that are not locked by default. If
        /// every slot is default-locked or the list is empty, it returns long.MaxValue. For
        /// example, with remaining times 300, 120 (default-locked) and 500, the result is 300. The
        /// commander must have an entry in CommanderLootSlots.
        /// </summary>
        public long MinRentalSlotTimeRemaining(int commanderId)
        {
            long minTimeRemaining = long.MaxValue;
            var lootSlots = GetLootSlots(commanderId);
            foreach(var lootSlot in lootSlots.LootSlotList) {
                if (lootSlot.IsLockedByDefault == true) continue; // ignore default slots
                if (lootSlot.RentalTimeRemaining < minTimeRemaining) {
                    minTimeRemaining = lootSlot.RentalTimeRemaining;
                }
            }

            return minTimeRemaining;
        }

        /// <summary>
        /// The id must exist in the material or crafting stone spec dictionary, because the indexer
        /// is used directly. Any other item type gets the fixed fallback returned at the end.
        /// </summary>
        public int GetMaxRefineLevel(ItemType type, int id)
        {
            if(type == ItemType.MATERIAL)
            {
                return CraftingModel.MaterialSpecs[id].MaxLevel;
            }
            else if(type == ItemType.CRAFTING_STONE)
            {
                return CraftingModel.CraftingStoneSpecs[id].MaxLevel;
            }

            return 6;
        }

        public int GetNumMaterialsPerRefine()
        {
            return ServerConfig.StaticModel.CraftingConfig.MaterialsPerRefine;
        }

        public int GetMaxLootSlotRentalHours() {
            var craftingConfig = ServerConfig.StaticModel.CraftingConfig;
            // Uses the RentalDuration of the last loot slot config entry, so that list must be
            // non-empty.
            return craftingConfig.LootSlots[craftingConfig.LootSlots.Count - 1].RentalDuration;
        }

        /// <summary>
        /// Subtracts the summed ActiveRentalCost of every rented slot from 0 through index,
        /// inclusive, from the cost of the slot at index. For example, with costs 10, 20 and 30,
        /// where only slot 0 is rented, index 2 gives 30 - 10 = 20. If slot 2 alone is rented, its
        /// own cost is included and the result is 30 - 30 = 0. The index must be inside
        /// LootSlotList.
        /// </summary>
        public int GetLootSlotActiveRentalCost(int commanderId, int index)
        {
            var lootSlots = GetLootSlots(commanderId);
            int accumulatedActiveRentals = 0;
            for (int i = 0; i <= index; ++i) {
                if (lootSlots.LootSlotList[i].IsRented()) {
                    accumulatedActiveRentals += lootSlots.LootSlotList[i].ActiveRentalCost;
                }
            }
            return lootSlots.LootSlotList[index].ActiveRentalCost - accumulatedActiveRentals;
        }

        public LootSlots GetLootSlots(int commanderId)
        {
            LootSlots outLootSlots = null;
            // TryGetValue leaves null for an unknown commander, so callers receive null.
            // CommanderLootSlots itself is set only after the first inventory update.
            CommanderLootSlots.TryGetValue(commanderId.ToString(), out outLootSlots);
            return outLootSlots;
        }

        public void RentSlot(int commanderId, int slotIdx, int cost, CallbackContainer<LootSlots> callbacks)
        {
            var request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.CRAFTING_RENT_SLOT);
            var requestBody = new JsonNode(JsonNode.Type.OBJECT);
            requestBody.AddField("commander_id", commanderId);
            requestBody.AddField("slot_idx", slotIdx);
            requestBody.AddField("cost", cost);
            request.Body = requestBody.print();
            Dispatcher.DispatchRequest(request, (requestSuccessful) => {
                if (requestSuccessful) 
                { 
                    // GetLootSlots runs when the response arrives, so it returns the loot slots of
                    // whatever inventory model is held at that moment.
                    callbacks.OnSuccess(GetLootSlots(commanderId));
                }
                else
                {
                    LogUtils.LogWarning("Crafting Service: Request to rent slot {0} for commander{1} failed.", slotIdx, commanderId);
                    callbacks.OnError(Errors.FetchError(request.Uid));
                }
            });
        }

        public ItemSet GetItemSet(int id)
        {
            return CraftingModel.ItemSets[id];
        }

        public ItemSpec GetItemSpec(int id)
        {
            return CraftingModel.ItemSpecs[id];
        }

        /*
         * Gets all Item inventories which allow every one of the types given
         */
        public List<ItemInventory> GetInventoryForType(params ItemType[] types)
        {
            // Inventories keep their order from PlayerInventory.ItemInventories. When no types are
            // passed, every inventory is returned because the inner loop never clears the flag.
            var returnList = new List<ItemInventory>();
            foreach(var inventory in PlayerInventory.ItemInventories)
            {
                var includeInventory = true;
                foreach(var type in types)
                {
                    if (!inventory.AllowedItemTypes.Contains(type))
                    {
                        // this inventory doesnt allow the given item type
                        includeInventory = false;
                    }
                }
                if (includeInventory) returnList.Add(inventory);
            }

            return returnList;
        }

        public ItemInventory GetMaterialInventory()
        {
            // Uses the first inventory that allows materials. At least one must exist, or indexing
            // the empty list throws.
            return GetInventoryForType(ItemType.MATERIAL)[0];
        }

        public ItemInventory GetItemInventory()
        {
            return GetInventoryForType(ItemType.ITEM)[0];
        }

        public List<ItemInfo> GetMyMaterials()
        {
            return GetInventoryItemInfos(GetMaterialInventory().Items);
        }
        
        public List<ItemInfo> GetMyItems()
        {
            return GetInventoryItemInfos(GetItemInventory().Items);
        }

        /// <summary>
        /// Expands stacks into one entry per unit, and the entries for a stack share the same
        /// ItemInfo object. For example, a stack with Count 3 adds that object three times, and a
        /// stack with Count 0 adds nothing. Each item must be a StoredItem for the cast to succeed.
        /// </summary>
        private List<ItemInfo> GetInventoryItemInfos(List<InventoryItem> items) {
            List<ItemInfo> outItemInfos = new List<ItemInfo>();
            foreach(var item in items)
            {
                var itemInfo = new ItemInfo((StoredItem)item);
                // add for each of this same, in stock item
                for(var i = 0; i < item.Count; i++)
                {
                    outItemInfos.Add(itemInfo);
                }
            }

            return outItemInfos;
        }


        public List<int> GetItemSetsForLevel(int level)
        {
            BlacksmithConfig bsConfigData = ServerConfig.StaticModel.CraftingConfig.BlacksmithConfig;
            // Levels are 1-based here. Level 3 reads Levels[2], and 0 or anything above
            // Levels.Count gives a new empty list.
            if(level < 1 || level > bsConfigData.Levels.Count)
            {
                return new List<int>(); // return an empty list if supplied a bad parameter
            }

            // Returns the config's own list object rather than a copy.
            return bsConfigData.Levels[level - 1].ItemSets;
        }

        public List<int> GetAvailableitemSets()
        {
            return Blacksmith.AvailableSets;
        }

        public Dictionary<int, ItemSet> GetAllItemSets()
        {
            return CraftingModel.ItemSets;
        }

        public List<ItemSet> GetMyItemSets()
        {
            // Collapsing to a set relies on ItemSet equality. The resulting list has no defined
            // order.
            HashSet<ItemSet> itemSetSet = new HashSet<ItemSet>();
            foreach (var item in GetMyItems())
            {
                if (item.Type != ItemType.ITEM) continue; // only process items
                itemSetSet.Add((item as ItemInfo).CommanderItemInfo.Set); // HashSets guard against duplicates
            }

            return new List<ItemSet>(itemSetSet); // we guarantee uniqueness as a set
        }

        /// <summary>
        /// Keeps the order and any repeats of Blacksmith.AvailableSets. Each id must exist in
        /// CraftingModel.ItemSets.
        /// </summary>
        public List<ItemSet> GetAvailableItemSets()
        {
            // ugly conversion..
            List<int> availableSets = GetAvailableitemSets();
            List<ItemSet> returnList = new List<ItemSet>(availableSets.Count);
            foreach (var id in availableSets)
            {
                returnList.Add(GetItemSet(id));
            }

            return returnList;
        }

        /*
         * Get recipe for the given item
         */
        public Recipe GetRecipe(ItemInfo item, int level)
        {
            var specForItemToCraft = CraftingModel.ItemSpecs[item.ItemId];
            return new Recipe(Blacksmith, specForItemToCraft, GetMaterialInventory(), GetItemInventory(), PendingTasks, level);
        }

        public RecipeView GetRecipeView(RecipeFilter filter)
        {
            // A hit returns the same RecipeView object handed out earlier, until the next cache
            // clear.
            if (_cachedRecipeViews.ContainsKey(filter))
            {
                return _cachedRecipeViews[filter];
            }

            var view = new RecipeView();
            // Availability is checked against the Blacksmith fetched from Models here, while the
            // recipes below are built from the Blacksmith property.
            var blacksmith = Models.FetchModel<Blacksmith>();
            var itemSpecs = CraftingModel.ItemSpecs;
            var materialInventory = GetMaterialInventory();
            var itemInventory = GetItemInventory();

            foreach(var id in itemSpecs.Keys) {
                var itemSpec = itemSpecs[id];
                // dont add recipes that cannot be crafted
                if (!itemSpec.Craftable || !blacksmith.AvailableSets.Contains(itemSpec.Set.Id)) continue;
                // An ITEM_SET filter with a null ItemSet, or a SLOT_TYPE filter with a null
                // SlotType, does not narrow the list. In that case every craftable spec in an
                // available set is included.
                if (filter.BaseFilter == RecipeFilter.TypeFilter.ITEM_SET && filter.ItemSet != null && itemSpec.Set.Id != filter.ItemSet) continue;
                if (filter.BaseFilter == RecipeFilter.TypeFilter.SLOT_TYPE && filter.SlotType != null && itemSpec.ItemType.SlotType != filter.SlotType) continue;

                if (_cachedRecipes.ContainsKey(itemSpec.Id))
                {
                    view.AddRecipe(_cachedRecipes[itemSpec.Id]);
                }
                else
                {
                    // Only reached when no recipe is cached for this id. A recipe is built once
                    // per cache clear no matter how many filters ask for it.
                    var recipe = new Recipe(Blacksmith, itemSpec, materialInventory, itemInventory, PendingTasks, 1);
                    view.AddRecipe(recipe);
                    _cachedRecipes[itemSpec.Id] = recipe;
                }
            }

            // An empty view is cached too, so a filter with no matches is not recomputed until a
            // model update clears the caches.
            _cachedRecipeViews[filter] = view;
            return view;
        }

        public bool IsItemInventoryFull()
        {
            ItemInventory itemInventory = GetItemInventory();
            return itemInventory.IsFull;
        }

        public long GetBlackSmithXP()
        {
            return Blacksmith.XP;
        }

        public long GetBlackSmithNextLevelXP()
        {
            var blacksmithConfig = ServerConfig.StaticModel.CraftingConfig.BlacksmithConfig;
            // Levels appears to be indexed from 0 for level 1, as in GetItemSetsForLevel, so
            // Levels[level] is the next level's entry. For example, at level 2 with five
            // configured levels it reads Levels[2].RequiredXP. At level 5 it returns -1.
            if(blacksmithConfig.Levels.Count > GetBlackSmithLevel())
            {
                return blacksmithConfig.Levels[GetBlackSmithLevel()].RequiredXP;
            }
            else
            {
                return -1;
            }
        }

        public float GetBlackSmithLevelProgress()
        {
            // When the blacksmith is at the last configured level there is no next requirement,
            // so progress is reported as full. A next-level requirement of 0 gives infinity or NaN.
            var nextLevelXP = GetBlackSmithNextLevelXP();
            if (nextLevelXP == -1) return 1f;
            // Divides total XP by the next level's requirement. For example, 150 XP against a
            // requirement of 600 gives 0.25.
            return (float)GetBlackSmithXP() / (float)nextLevelXP;
        }

        public int GetBlackSmithLevel()
        {
            return Blacksmith.Level;
        }

        public int GetUserChestCount()
        {
            // Returns 0 before the first inventory update instead of dereferencing a null
            // inventory.
            if (PlayerInventory == null) return 0;
            return PlayerInventory.Chests.Count;
        }

        /// <summary>
        /// Returns a new list of chests that have loaded definitions, sorted by descending
        /// Definition.Priority. For example, priorities 1, 5 and 3 come back as 5, 3, 1.
        /// </summary>
        public List<Chest> GetAllChests()
        {
            var allchests = new List<Chest>(_purchasedChests.Values);
            allchests.Sort((c1, c2) => {
                return -1 * c1.Definition.Priority.CompareTo(c2.Definition.Priority);
            });
            return allchests;
        }

        public void OpenChest(string chestId, CallbackContainer<int> callbacks)
        {
            var request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.CRAFTING_OPEN_CHEST);
            var requestBody = new JsonNode(JsonNode.Type.OBJECT);
            requestBody.AddField("chest_id", chestId);
            request.Body = requestBody.print();
            Dispatcher.DispatchRequest(request, (requestSuccessful) => {
                if (requestSuccessful)
                {
                    // The success value is always 0. The request's effect on local state comes
                    // only through later model updates.
                    callbacks.OnSuccess(0);
                }
                else
                {
                    LogUtils.LogWarning("Crafting Service: Request Open chest {0} failed.", chestId);
                    callbacks.OnError(Errors.FetchError(request.Uid));
                }
            });
        }

        /*
         * Determines whether the chest contents fit into the free inventory slots, for materials and for items.
         */
        public ChestOpenability CanOpenChest(Chest chest)
        {
            var itemCountNeeded = chest.GetChestItemCount(ItemType.ITEM);
            var matCountNeeded = chest.GetChestItemCount(ItemType.MATERIAL);

            var availableItemCount = 0;
            var availableMatCount = 0;

            foreach (var inv in PlayerInventory.ItemInventories)
            {
                if (inv.AllowedItemTypes.Contains(ItemType.ITEM))
                {
                    availableItemCount += inv.EmptySlotCount;
                }
                if (inv.AllowedItemTypes.Contains(ItemType.MATERIAL))
                {
                    availableMatCount += inv.EmptySlotCount;
                }
            }
            return new ChestOpenability(matCountNeeded <= availableMatCount, itemCountNeeded <= availableItemCount);
        }

        public void RegisterChestListener(ChestDefinitionStatus callback)
        {
            // Adding to a null delegate is valid in C# and simply creates the delegate.
            _chestDefinitionCallback += callback;
        }

        public void UnRegisterChestListener(ChestDefinitionStatus callback)
        {
            _chestDefinitionCallback -= callback;
        }

        /// <summary>
        /// Reloads only when ChestReloadRequired reports a mismatch. On success the callback
        /// rebuilds _purchasedChests from the inventory held at that time and attaches definitions
        /// to those Chest objects. A chest with no definition is left out, so counts keep differing
        /// and every later inventory update starts another load.
        /// </summary>
        private void LoadChestData()
        {
            if(ChestReloadRequired())
            {
                // load the user chest definition data
                var chestService = KotrContext.Instance.Services.GetService(KotrContext.ServiceType.CHEST_SERVICE) as IChestService;
                chestService.LoadUserChestDefinitions(new CallbackContainer<Dictionary<int, ChestDefinition>>(chestDefs =>
                {
                    // Clearing before the rebuild drops chests that are no longer in the
                    // inventory. A failed load skips this and leaves the previous entries in
                    // place.
                    _purchasedChests.Clear();
                    foreach (Chest chest in PlayerInventory.Chests)
                    {
                        // update the definition for this chest
                        if (chestDefs.ContainsKey(chest.Id))
                        {
                            _purchasedChests[chest.Uuid] = chest;
                            chest.Definition = chestDefs[chest.Id];
                        }
                    }
                    if (_chestDefinitionCallback != null) _chestDefinitionCallback(true);
                }, error =>
                {
                    if (_chestDefinitionCallback != null) _chestDefinitionCallback(false);
                }));
            }
        }

        /*
         * Determine if we need to reload chest definition data.
         */
        private bool ChestReloadRequired()
        {
            bool requiresReload = PlayerInventory.Chests.Count != _purchasedChests.Count;
            foreach (Chest chest in PlayerInventory.Chests)
            {
                bool existsInPureChests = false;
                foreach(string uuid in _purchasedChests.Keys)
                {
                    if (uuid == chest.Uuid)
                    {
                        existsInPureChests = true;
                    }
                }
                if (!existsInPureChests)
                {
                    requiresReload = true;
                    break;
                }
            }

            return requiresReload;
        }

        /// <summary>
        /// The slot indices are sent as a JSON field next to the commander id. On success the
        /// callback receives the commander id.
        /// </summary>
        public void CollectCommanderLoot(int commanderId, List<int> slotIndices, CallbackContainer<int> callbacks)
        {
            var request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.CRAFTING_COLLECT_LOOT);
            var requestBody = new JsonNode(JsonNode.Type.OBJECT);
            requestBody.AddField("drop_type", COMMANDER_DROP);
            requestBody.AddField("commander_id", commanderId);
            requestBody.AddField("slots", slotIndices);
            request.Body = requestBody.print();
            Dispatcher.DispatchRequest(request, (requestSuccessful) => {
                if (requestSuccessful)
                {
                    callbacks.OnSuccess(commanderId);
                }
                else
                {
                    LogUtils.LogWarning("Crafting Service: Request collect commander loot for {0} failed.", commanderId);
                    callbacks.OnError(Errors.FetchError(request.Uid));
                }
            });
        }

        /// <summary>
        /// Each bundle becomes one object in the items array. An empty list sends an empty array.
        /// </summary>
        public void SellInventoryItems(List<SellItemBundle> itemDescriptors, CallbackContainer<bool> callbacks)
        {
            var request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.CRAFTING_SELL_ITEMS);
            var requestBody = new JsonNode(JsonNode.Type.OBJECT);
            var itemsList = new JsonNode(JsonNode.Type.ARRAY);
            foreach(SellItemBundle itemBundle in itemDescriptors)
            {
                var itemJson = new JsonNode(JsonNode.Type.OBJECT);
                itemJson.AddField("item_id", itemBundle.Item.ItemId);
                itemJson.AddField("item_level", itemBundle.Item.Level);
                itemJson.AddField("amount", itemBundle.Amount);
                // The item type is sent as the character whose code equals the enum value, the
                // same encoding used by RefineMaterial and ExtendInventory.
                itemJson.AddField("item_type", ((char)itemBundle.Item.Type).ToString());
                itemsList.Add(itemJson);
            }

            requestBody.AddField("items", itemsList);

            request.Body = requestBody.print();
            Dispatcher.DispatchRequest(request, (requestSuccessful) => {
                if (requestSuccessful)
                {
                    callbacks.OnSuccess(true);
                }
                else
                {
                    LogUtils.LogWarning("Crafting Service: Request to sell items failed.");
                    callbacks.OnError(Errors.FetchError(request.Uid));
                }
            });
        }

        /// <summary>
        /// The type, id and level are sent as given. On success the callback receives the refined
        /// id.
        /// </summary>
        public void RefineMaterial(ItemType type, int id, int level, CallbackContainer<int> callbacks)
        {
            var request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.CRAFTING_REFINE);
            var requestBody = new JsonNode(JsonNode.Type.OBJECT);
            requestBody.AddField("refine_type", ((char)type).ToString());
            requestBody.AddField("refine_id", id);
            requestBody.AddField("refine_level", level);
            request.Body = requestBody.print();
            Dispatcher.DispatchRequest(request, (requestSuccessful) => {
                if (requestSuccessful)
                {
                    callbacks.OnSuccess(id);
                }
                else
                {
                    LogUtils.LogWarning("Crafting Service: Request to refine item {0} failed.", id);
                    callbacks.OnError(Errors.FetchError(request.Uid));
                }
            });
        }

        /// <summary>
        /// On success the callback receives the same inventory type that was requested.
        /// </summary>
        public void ExtendInventory(ItemType inventoryType, CallbackContainer<ItemType> callbacks)
        {
            var request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.CRAFTING_EXTEND_INVENTORY);
            var requestBody = new JsonNode(JsonNode.Type.OBJECT);
            requestBody.AddField("inventory_type", ((char)inventoryType).ToString());
            request.Body = requestBody.print();
            Dispatcher.DispatchRequest(request, (requestSuccessful) => {
                if (requestSuccessful)
                {
                    callbacks.OnSuccess(inventoryType);
                }
                else
                {
                    LogUtils.LogWarning("Crafting Service: Request to expand inventory {0} failed.", inventoryType);
                    callbacks.OnError(Errors.FetchError(request.Uid));
                }
            });
        }

        /// <summary>
        /// Starts a task through the task endpoint with fixed queue, item type, district and amount
        /// values. Only the item id varies.
        /// </summary>
        public void ResearchRecipe(int itemId, CallbackContainer<int> callbacks)
        {
            var request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.TASK_START);
            var requestBody = new JsonNode(JsonNode.Type.OBJECT);
            requestBody.AddField("queue_id", 2);
            requestBody.AddField("item_id", itemId);
            requestBody.AddField("item_type", 2);
            requestBody.AddField("district_id", "KEEP");
            requestBody.AddField("amount", 1);
            request.Body = requestBody.print();
            Dispatcher.DispatchRequest(request, (requestSuccessful) => {
                if (requestSuccessful)
                {
                    callbacks.OnSuccess(itemId);
                }
                else
                {
                    LogUtils.LogWarning("Crafting Service: Request to research item {0} failed.", itemId);
                    callbacks.OnError(Errors.FetchError(request.Uid));
                }
            });
        }

        /// <summary>
        /// Sends the item id, item level and crafting stone level.
        /// </summary>
        public void CraftItem(int itemId, int level, int craftingStoneLevel, CallbackContainer<CraftResult> callbacks)
        {
            var request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.CRAFTING_CRAFT);
            var requestBody = new JsonNode(JsonNode.Type.OBJECT);
            requestBody.AddField("item_id", itemId);
            requestBody.AddField("item_level", level);
            requestBody.AddField("crafting_stone_level", craftingStoneLevel);
            request.Body = requestBody.print();
            Dispatcher.DispatchRequest(request, (requestSuccessful) => {
                if (requestSuccessful)
                {
                    // The craft result is read from the volatile model stored under this request's
                    // Uid, so it is tied to this specific request.
                    callbacks.OnSuccess(Models.PopVolatileModel<CraftResult>(request.Uid));
                }
                else
                {
                    LogUtils.LogWarning("Crafting Service: Request to craft item {0} at level {1} failed.", itemId, level);
                    callbacks.OnError(Errors.FetchError(request.Uid));
                }
            });
        }

    }
}
