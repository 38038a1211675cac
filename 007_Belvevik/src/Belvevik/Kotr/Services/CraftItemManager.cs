/*
 * Turns item requests into rendered atlas sprites. RequestCraftItem caches a config for each item
 * variant under a numeric key, gives it a render slot from a free-slot stack (or the shared hi-res
 * slot) and queues a render job whose callbacks receive that slot's sprite. RenderCraftItems has
 * to be called repeatedly: every half second it marks entries that have gone 0.5 s without a
 * request for eviction, then releases a few entries and renders a few queued jobs per call. The
 * atlas renderer is a static component created lazily from a prefab by
 * SetupRenderManagerIfRequired, which also fills the slot stack, and most slot or atlas methods
 * need it to have run first. When the render texture is recreated, the atlas is refreshed and,
 * once the renderer is ready, slots, queue and cache are reset so later requests render again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belvevik.Kotr.Crafting;
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Lumberjack;
using UnityEngine;
using Logger = Belvevik.Lumberjack.Logger;
using Random = UnityEngine.Random;

namespace Belvevik.Kotr.Services
{
    public class CraftItemManager : BaseMediator
    {
        /// <summary>
        /// Invoked with the requested item and the atlas sprite for its slot: "hiRes" for hi-res
        /// items, otherwise the slot number as text.
        /// </summary>
        public delegate void SetCraftItemCallBack(ItemInfo item, UIAtlas.Sprite sprite);

        private const string _RenderSetupPrefabName = "craftingScene/CraftRenderSetup";
        /// <summary>
        /// Slot ids: -1 (CraftDataSet.UNUSED_SLOT_INDEX) means no slot, 0 is the dummy slot, 999 is
        /// the single slot shared by every hi-res item, and 1 to MaxImageCount-1 are pooled.
        /// </summary>
        private const int _DummySlotID = 0;
        private const int _HiResSlotID = 999;

        /// <summary>
        /// Pooled slots not currently owned by a cache entry; created lazily in
        /// SetupRenderManagerIfRequired and refilled by RerenderCraftItems.
        /// </summary>
        Stack<int> _freeRenderSlots;

        CraftDataSet _dummyDataSet = new CraftDataSet();
        /// <summary>
        /// Every requested variant, keyed by GetKey, so repeated requests for the same item and
        /// flags share one entry and one slot.
        /// </summary>
        Dictionary<int, CraftDataSet> _cachedRenderConfigs = new Dictionary<int, CraftDataSet>();

        /// Queue containing all sigils to render
        Queue<CraftRenderQueueItem> sigilRenderQueue = new Queue<CraftRenderQueueItem>();
        /// <summary>
        /// Keys waiting to be released; a key can appear more than once, so each dequeue checks
        /// that the key is still cached.
        /// </summary>
        Queue<int> removeList = new Queue<int>();
        private static CraftItemConfig emptySigilConfig;

        public UIAtlas MaterialAtlas;

        public bool DebugEnabled;

        /// <summary>
        /// Time.time of the last stale-entry scan in RenderCraftItems, which limits scans to one
        /// every half second.
        /// </summary>
        private float lastClearTime;

        public CraftItemManager()
        {
            // Subscribed here and removed in OnDestroy, so a destroyed manager no longer reacts to
            // texture recreation.
            RegisterEvents();
            Belvevik.Kotr.Events.CraftItemManager.OnRenderTextureRecreateDelegate += OnRenderTextureReinit;
        }
        /// <summary>
        /// Static, so one renderer and atlas are shared by every manager instance.
        /// </summary>
        private static CraftAtlasRenderer _craftItemRenderer = null;

        public override void OnDestroy()
        {
            Belvevik.Kotr.Events.CraftItemManager.OnRenderTextureRecreateDelegate -= OnRenderTextureReinit;
            base.OnDestroy();
        }

        public void OnScreenChangeEvent(bool fullscreen, int screenWidth, int screenHeight)
        {
            SetupRenderManagerIfRequired();
        }

        private void OnRenderTextureReinit()
        {
            //remove texture from the atlas
            this.Refresh();
            // Runs as a coroutine on the client singleton, because the renderer may not be ready
            // right after the texture is recreated.
            ClientSingleton.Instance.StartCoroutine(DelayRerenderCraftItems());
        }

        private IEnumerator DelayRerenderCraftItems()
        {
            while (!_craftItemRenderer.Ready)
            {
                // Waits one frame per loop until the renderer reports Ready.
                yield return null;
            }

            this.RerenderCraftItems();
        }


        #region Key creation and debug

        public void ToggleDebugMode()
        {
            DebugEnabled = !DebugEnabled;
        }

        /// <summary>
        /// Reports cache size, entries sitting on slot 0, free pooled slots and queued jobs;
        /// _freeRenderSlots must already exist or the Count read throws.
        /// </summary>
        public void GetDebugVars(out int configSize, out int dummySlots, out int freeSlots, out int renderQ)
        {
            configSize = _cachedRenderConfigs.Count;
            dummySlots = 0;
            foreach (var set in _cachedRenderConfigs.Values)
            {
                if (set.IsDummySlot())
                    dummySlots++;
            }
            freeSlots = _freeRenderSlots.Count;
            renderQ = sigilRenderQueue.Count;
        }

        /// <summary>
        /// Packs an item and its flags into one int: ItemId + Level*1000 + modifier*10000, where
        /// modifier is the type value plus 10, 20, 40 and 80 for the noBG, grayScale, hiRes and
        /// hasPip flags. Example: ItemId 5, Level 2, type value 1, only noBG set gives modifier 11
        /// and key 5 + 2000 + 110000 = 112005.
        /// </summary>
        int GetKey(CraftItemInfo item)
        {
            int modifier = (int)item.Type;
            modifier += item.noBG ? 10 : 0;
            modifier += item.grayScale ? 20 : 0;
            modifier += item.hiRes ? 40 : 0;
            modifier += item.hasPip ? 80 : 0;
            int key = item.ItemId + item.Level * 1000 + modifier * 10000;
            return key;
        }

        #endregion

        bool DummySlotExists()
        {
            return (_dummyDataSet != null);
        }

        public void ClearRenderQueue()
        {
            removeList.Clear();
            sigilRenderQueue.Clear();
        }

        /// <summary>
        /// Forces the dummy config into its slot; RenderCraftItem would otherwise skip slot 0.
        /// </summary>
        void RenderDummyItem()
        {
            SetupRenderManagerIfRequired();
            RenderCraftItem(_dummyDataSet.CraftConfig, _dummyDataSet.RenderSlotID, true);
        }

        /// <summary>
        /// Builds the key from the same four flags RequestCraftItem uses, so it returns true only
        /// if that exact variant is still cached; null items give false.
        /// </summary>
        public bool HasCraftConfig(ItemInfo item,
            bool noBG,
            bool grayscale,
            bool hiRes,
            bool hasPip)
        {
            if (item == null)
                return false;

            CraftItemInfo info = new CraftItemInfo(item, noBG, grayscale, hiRes, hasPip);
            return _cachedRenderConfigs.ContainsKey(GetKey(info));
        }

        void SetupRenderManagerIfRequired()
        {
            if (_craftItemRenderer == null)
            {
                // Loads and instantiates the setup prefab once, keeps it alive across scene loads,
                // and takes its CraftAtlasRenderer as the shared renderer.
                GameObject prefab = ClientSingleton.Instance.AssetBundleManager.LoadAsset(_RenderSetupPrefabName, typeof(GameObject)) as GameObject;
                prefab = GameObject.Instantiate(prefab) as GameObject;
                if (prefab == null)
                {
                    Logger.LogUi(LogLevel.ERROR, "CraftAtlasRenderer - failed to load Prefab from Resources: craftingScene/CraftRenderSetup");
                    return;
                }

                UnityEngine.Object.DontDestroyOnLoad(prefab);

                _craftItemRenderer = prefab.GetComponent<CraftAtlasRenderer>();
                if (_craftItemRenderer == null)
                {
                    Logger.LogUi(LogLevel.ERROR, "CraftAtlasRenderer - failed to get CraftAtlasRenderer Component from Prefab with name: craftingScene/CraftRenderSetup");
                    return;
                }
            }

            if (_freeRenderSlots == null)
            {
                _freeRenderSlots = new Stack<int>();

                // Pushes MaxImageCount-1 down to 1, so slot 1 is popped first and slot 0 stays
                // reserved for the dummy. Example: MaxImageCount 4 pushes 3, 2, 1 and later pops
                // 1, 2, 3.
                for (int i = 1; i < _craftItemRenderer.MaxImageCount; ++i)
                {
                    _freeRenderSlots.Push(_craftItemRenderer.MaxImageCount - i);
                }
            }
        }

        public void RenderCraftItems(int maxItemsToRenderPerFrame =2, int maxItemsToRemovePerFrame = 3)
        {
            // At most every 0.5 s, marks for removal every entry that is not queued and has not
            // been requested in the last 0.5 s.
            if (Time.time - lastClearTime > 0.5f)
            {
                lastClearTime = Time.time;
                foreach (int key in _cachedRenderConfigs.Keys)
                {
                    CraftDataSet set = _cachedRenderConfigs[key];
                    if (Time.time - set.LastRequestTime > 0.5f && !set.IsInQueue)
                    {
                        removeList.Enqueue(key);
                    }
                }
            }
            //Remove a few unneeded items
            for (int i = 0; i < maxItemsToRemovePerFrame; i++)
            {
                // Releases at most maxItemsToRemovePerFrame entries per call, returning their
                // pooled slots to the stack.
                if (removeList.Count > 0)
                {
                    int key = removeList.Dequeue();
                    if (_cachedRenderConfigs.ContainsKey(key))
                    {
                        CraftDataSet set = _cachedRenderConfigs[key];
                        ReleaseSigilImpl(set.Item, set);
                        _cachedRenderConfigs.Remove(key);
                    }
                }
            }

            //render the next sigil in the queue
            for (int i = 0; i < maxItemsToRenderPerFrame; i++)
            {
                if (sigilRenderQueue.Count > 0)
                {
                    CraftRenderQueueItem info = sigilRenderQueue.Dequeue();
                    // Jobs still waiting for CreateConfig are dequeued and dropped without
                    // rendering; the others render their config and then call every collected
                    // callback with the slot's sprite.
                    if (!info.waitingForCallback)
                    {
                        CraftDataSet set = info.data;
                        set.IsInQueue = false;
                        RenderCraftItem(set.CraftConfig, set.RenderSlotID);
                        //Fire all linked callbacks
                        if (info.callback != null)
                        {
                            foreach (var call in info.callback)
                            {
                                call(info.data.Item, GetAtlas().GetSprite(set.CraftConfig.hiRes ? "hiRes" : set.RenderSlotID + ""));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Needs the renderer to exist, since it reads MaxImageCount and renders directly. It
        /// rebuilds the free stack in the same order as setup, redraws the dummy, blanks every slot
        /// that isn't linked to the dummy, then clears queue and cache, so callbacks still queued
        /// are never called.
        /// </summary>
        public void RerenderCraftItems()
        {
            if (_freeRenderSlots == null)
            {
                _freeRenderSlots = new Stack<int>();
            }

            _freeRenderSlots.Clear();
            for (int i = 1; i < _craftItemRenderer.MaxImageCount; ++i)
            {
                _freeRenderSlots.Push(_craftItemRenderer.MaxImageCount - i);
            }

            RenderCraftItem(this._dummyDataSet.CraftConfig, this._dummyDataSet.RenderSlotID, true);

            foreach (var k in _cachedRenderConfigs)
            {
                if (!k.Value.LinkedToDummySlot && k.Value.RenderSlotID > CraftDataSet.UNUSED_SLOT_INDEX)
                {
                    RenderCraftItem(emptySigilConfig, k.Value.RenderSlotID, true);
                }
            }

            ClearRenderQueue();

            _cachedRenderConfigs.Clear();
        }

        /// <summary>
        /// Non-forced renders to slot 0 are skipped, so only forced calls can draw into the dummy
        /// slot.
        /// </summary>
        void RenderCraftItem(CraftItemConfig config, int slotId, bool force = false)
        {
            if(!force && slotId == 0)
                return;
            _craftItemRenderer.RenderConfigToSlot(config, slotId);
        }

        /// <summary>
        /// Pooled slots go back to the stack and are drawn over with the empty config; entries on
        /// the dummy slot, the hi-res slot or no slot are unlinked and removed from the cache
        /// instead. In every case the entry ends with no slot.
        /// </summary>
        void ReleaseSigilImpl(CraftItemInfo item, CraftDataSet set)
        {
            bool clearCachedConfig = false;

            int key = GetKey(item);
            if (set.RenderSlotID != 0
                && set.RenderSlotID != CraftDataSet.UNUSED_SLOT_INDEX
                && set.RenderSlotID != _HiResSlotID)
            {
                _freeRenderSlots.Push(set.RenderSlotID);
                RenderCraftItem(emptySigilConfig, set.RenderSlotID);
            }
            else
            {
                set.LinkedToDummySlot = false;
                clearCachedConfig = true;
            }

            set.RenderSlotID = CraftDataSet.UNUSED_SLOT_INDEX;

            if (clearCachedConfig)
            {
                _cachedRenderConfigs.Remove(key);
            }
        }

        /// <summary>
        /// Finishes a newly queued request: it makes sure the cached entry has a slot, points the
        /// first queued job with this key at the entry and clears its waiting flag so
        /// RenderCraftItems will render it. The entry counts as linked to the dummy only if it
        /// ended on slot 0.
        /// </summary>
        void CreateConfig(CraftItemInfo item)
        {
            int key = GetKey(item);

            if (_cachedRenderConfigs.ContainsKey(key))
            {
                CraftDataSet set = _cachedRenderConfigs[key];
                set.LinkedToDummySlot = false;
                if (!set.HasSlot())
                {
                    int index;
                    bool ok = TakeNextFreeSlot(out index, set.CraftConfig.hiRes);
                    if (ok)
                    {
                        set.RenderSlotID = index;
                    }
                }

                foreach (var info in sigilRenderQueue)
                {
                    if (info.key == key)
                    {
                        info.data = set;
                        info.waitingForCallback = false;
                        break;
                    }
                }

                set.LinkedToDummySlot = (set.RenderSlotID == _DummySlotID);
            }
        }

        /// <summary>
        /// Null items are ignored. The key and cache entry are built from all four flags, while the
        /// config's noBG is also set whenever grayscale is set.
        /// </summary>
        public void RequestCraftItem(
            ItemInfo itemInfo,
            SetCraftItemCallBack callback,
            bool noBG,
            bool grayscale,
            bool hiRes,
            bool hasPip)
        {
            if (itemInfo == null)
                return;

            CraftItemInfo item = new CraftItemInfo(itemInfo,
                noBG,
                grayscale,
                hiRes,
                hasPip);

            int key = GetKey(item);
            this.SetupRenderManagerIfRequired();

            CraftDataSet currentSet = null;
            if (!_cachedRenderConfigs.ContainsKey(key))
            {
                currentSet = new CraftDataSet();
                currentSet.Item = item;
                //point render level to the dummy slot until we actually add the request to the queue
                currentSet.RenderSlotID = _dummyDataSet.RenderSlotID;
                currentSet.CraftConfig = new CraftItemConfig();
                currentSet.CraftConfig.noBG = noBG || grayscale;
                currentSet.CraftConfig.grayScale = grayscale;
                currentSet.CraftConfig.hiRes = hiRes;
                currentSet.CraftConfig.item = item;
                currentSet.CraftConfig.hasPip = hasPip;
                // Appends the item id to the config's existing sprite name.
                currentSet.CraftConfig.materialSpriteName += item.ItemId;

                currentSet.LinkedToDummySlot = true;

                _cachedRenderConfigs.Add(key, currentSet);
            }

            currentSet = _cachedRenderConfigs[key];
            // Each request refreshes this time, which keeps the entry out of the 0.5 s eviction
            // scan.
            currentSet.LastRequestTime = Time.time;

            // Covers both the unused -1 and the dummy slot 0. If no slot can be taken, nothing is
            // queued, the callback is not called, and the entry stays until eviction.
            if (currentSet.RenderSlotID <= _DummySlotID)
            {
                int index;
                bool ok = TakeNextFreeSlot(out index, currentSet.CraftConfig.hiRes);
                if (ok)
                {
                    currentSet.RenderSlotID = index;

                    // Only one hi-res image fits in slot 999, so a hi-res request marks every
                    // other hi-res entry for removal. The check compares objects, not keys.
                    foreach (var k in _cachedRenderConfigs.Keys)
                    {
                        CraftDataSet set = _cachedRenderConfigs[k];
                        if (set.Item != item && set.Item.hiRes && item.hiRes)
                        {
                            removeList.Enqueue(k);
                        }
                    }

                    //enqueue the render job
                    CraftRenderQueueItem info = new CraftRenderQueueItem();
                    if (callback != null)
                        info.callback.Add(callback);
                    info.data = currentSet;
                    info.key = key;
                    currentSet.IsInQueue = true;
                    sigilRenderQueue.Enqueue(info);

                    this.CreateConfig(item);
                }
            }
            else
            {
                // The entry already has a slot. If a job for it is still queued, the callback
                // joins that job once; otherwise the sprite already exists and the callback runs
                // at once.
                bool callbackOnly = false;
                //request was already enqueued so just add the callback
                foreach (var info in sigilRenderQueue)
                {
                    if (info.key == key)
                    {
                        if (callback != null && !info.callback.Contains(callback))
                        {
                            info.callback.Add(callback);
                        }
                        callbackOnly = true;
                        break;
                    }
                }

                if (!callbackOnly)
                {
                    if(callback != null)
                        callback(item, GetAtlas().GetSprite(currentSet.CraftConfig.hiRes ? "hiRes" : currentSet.RenderSlotID + ""));
                }
            }
        }

        /// <summary>
        /// Hi-res requests always succeed with slot 999 and leave the stack alone. Other requests
        /// pop a pooled slot, or fail with index 0 when the stack is empty.
        /// </summary>
        bool TakeNextFreeSlot(out int index, bool hiRes)
        {
            if (hiRes)
            {
                index = _HiResSlotID;
                return true;
            }

            index = 0;
            if (_freeRenderSlots.Count == 0)
            {
                return false;
            }

            index = _freeRenderSlots.Pop();
            return true;
        }

        /// <summary>
        /// Returns the UIAtlas on the renderer's object, or null before
        /// SetupRenderManagerIfRequired has created the renderer.
        /// </summary>
        public UIAtlas GetAtlas()
        {
            if (_craftItemRenderer != null)
            {
                return _craftItemRenderer.GetComponent<UIAtlas>();
            }
            return null;
        }

        public Material GetCraftMaterial()
        {
            // Dereferences GetAtlas directly, so this only works after the renderer exists.
            return GetAtlas().spriteMaterial;
        }

        /// <summary>
        /// Copy of an item plus its four render flags; it is the source of the cache key and the
        /// item that callbacks receive.
        /// </summary>
        class CraftItemInfo : ItemInfo
        {
            public bool noBG;
            public bool grayScale;
            public bool hiRes;
            public bool hasPip;

            public CraftItemInfo(ItemInfo item, bool noBG, bool grayScale, bool hiRes, bool hasPip)
            {
                this.Level = item.Level;
                this.Type = item.Type;
                this.ItemId = item.ItemId;
                // Copies only the info object that matches the item type; other types carry none
                // of the three.
                switch (Type)
                {
                    case ItemType.CRAFTING_STONE:
                        this._craftingStoneInfo = item.CraftingStoneInfo;
                        break;
                    case ItemType.MATERIAL:
                        this._materialInfo = item.MaterialInfo;
                        break;
                    case ItemType.ITEM:
                        this._commanderItemInfo = item.CommanderItemInfo;
                        break;
                }

                this.Rarity = item.Rarity;
                this.SellValue = item.SellValue;

                this.noBG = noBG;
                this.grayScale = grayScale;
                this.hasPip = hasPip;
                this.hiRes = hiRes;
            }
        }

        /// <summary>
        /// Cache entry for one variant: its config, current slot, last request time and whether a
        /// render job for it is queued.
        /// </summary>
        class CraftDataSet
        {
            public static readonly int UNUSED_SLOT_INDEX = -1;

            public CraftDataSet()
            {
                CraftConfig = new CraftItemConfig();
                RenderSlotID = UNUSED_SLOT_INDEX;
                LinkedToDummySlot = false;
                // Starting at the creation time keeps a new entry out of the next eviction scan
                // for 0.5 s.
                LastRequestTime = Time.time;
            }

            public CraftItemConfig CraftConfig { get; set; }

            public int RenderSlotID;
            public bool LinkedToDummySlot;
            public float LastRequestTime { get; set; }
            public string Name = string.Empty;

            public CraftItemInfo Item;
            public bool IsInQueue;

            public bool IsDummySlot()
            {
                return (RenderSlotID == CraftItemManager._DummySlotID);
            }

            public bool HasSlot()
            {
                return (RenderSlotID != UNUSED_SLOT_INDEX);
            }
        }

        /// <summary>
        /// One pending render job; every requester of the same key before it renders adds its
        /// callback here.
        /// </summary>
        class CraftRenderQueueItem
        {
            public CraftRenderQueueItem() { }
            public int key;
            public List<SetCraftItemCallBack> callback = new List<SetCraftItemCallBack>();

            /// <summary>
            /// Starts true and is cleared by CreateConfig; a job still true when it leaves the
            /// queue is never rendered.
            /// </summary>
            public bool waitingForCallback = true;

            public CraftDataSet data;
        }
    }
}
