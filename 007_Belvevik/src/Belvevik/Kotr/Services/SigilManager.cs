/*
 * Renders kingdom sigils into numbered slots of a shared render-target atlas and gives callers the
 * matching sprites. The player's sigil stays on slot 1 and a placeholder on slot 0. Any other user
 * gets a cache entry that starts on slot 0, takes a slot from a free-slot stack when one is left,
 * and waits in a render queue while its kingdom info is fetched. KingdomInfoRecieved unblocks the
 * queued item, and RenderSigils renders one ready item per call and evicts entries not requested
 * recently. Kingdom sync updates the player's sigil, and render-texture recreation triggers a full
 * rerender.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Sigil;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Lumberjack;
using Belvevik.Shared.Utility;

namespace Belvevik.Kotr.Services
{
	public class SigilManager : BaseMediator
	{
		/// <summary>
		/// Shared by every SigilManager instance: the first one that needs it instantiates the
		/// render-setup prefab, and later instances reuse it.
		/// </summary>
		private static SigilAtlasRenderer _sigilRenderer = null;

		private const string _RenderSetupPrefabName = "SigilAtlasRenderSetup";
		private const int _PlayerSlotID = 1;
		private const int _DummySlotID = 0;
		
		/// <summary>
		/// Parsed once and rendered into a slot when that slot is released or wiped, so the slot
		/// shows a blank sigil.
		/// </summary>
		private static SigilConfig	emptySigilConfig = SigilConfigConverter.StringToSigilConfig(SigilConfig.GenerateEmptySigil());

		private SigilDataSet 										_playerDataSet;
		private SigilDataSet 										_dummyDataSet;

		/// <summary>
		/// Per-user entries keyed by user ID; the player's own ID is not stored here, because
		/// RequestSigil answers it from _playerDataSet.
		/// </summary>
		private Dictionary<string, SigilDataSet>					_cachedSigilConfigs = new Dictionary<string, SigilDataSet>();
		private Queue<SigilRenderQueueItem>							sigilRenderQueue = new Queue<SigilRenderQueueItem>();
		/// <summary>
		/// Holds the unused slot numbers from 2 upward; it is built by SetupRenderManagerIfRequired
		/// and stays null until that has run once.
		/// </summary>
		private Stack<int>											_freeRenderSlots;
		private bool												_largeRenderer;
		public bool													DebugEnabled;

		private class SigilDataSet
		{
			/// <summary>
			/// Slot meanings: -1 no slot, 0 the shared dummy slot, 1 the player's slot, 2 and up a
			/// slot owned by this entry.
			/// </summary>
			public static readonly int		UNUSED_SLOT_INDEX		= -1;
			public			 int		RenderSlotID			= UNUSED_SLOT_INDEX;
			/// <summary>
			/// Set by RequestSigil; ReleaseSigilImpl only frees a slot while this is false, so the
			/// eviction path clears it first.
			/// </summary>
			public			 bool		UsedInWorldMap			= false;
			/// <summary>
			/// True while the entry still shows the dummy sigil and its real config has not
			/// arrived; KingdomInfoRecieved uses it to decide whether to replace SigilConfig.
			/// </summary>
			public			 bool		LinkedToDummySlot		= false;
			public          string      Name                    = string.Empty;
			public SigilConfig			SigilConfig				{get; set;}
			/// <summary>
			/// Compared against Time.time in RenderSigils: entries not requested for over 3 seconds
			/// are evicted.
			/// </summary>
			public float                LastRequestTime         {get; set;}

			public SigilDataSet() {
				SigilConfig  		= new SigilConfig();
				RenderSlotID 		= UNUSED_SLOT_INDEX;
				LinkedToDummySlot 	= false;
				UsedInWorldMap		= false;
                LastRequestTime     = UnityEngine.Time.time;
			}

			public bool IsDummySlot()
			{
				return RenderSlotID == _DummySlotID;
			}

			public bool HasSlot()
			{
				return RenderSlotID != UNUSED_SLOT_INDEX;
			}
		}

		private class SigilRenderQueueItem {
			public string											userID;
			public SigilDataSet										data;
			/// <summary>
			/// Each caller that requests the same user while the item is queued is added here once,
			/// and all of them are invoked after rendering.
			/// </summary>
			public List<SetSigilCallBack>							callback 				= new List<SetSigilCallBack>();
			/// <summary>
			/// Cleared by KingdomInfoRecieved; until then RenderSigils only re-queues the item, or
			/// drops it after 100 seconds.
			/// </summary>
			public bool												waitingForCallback		= true;
			public float											createTime;
		}

		public delegate void SetSigilCallBack(string userID, UIAtlas.Sprite sprite);
		public delegate void SigilChanged();
		public event SigilChanged									OnPlayerSigilChanged;

		/// <summary>
		/// Both constructors subscribe to the same two events, which OnDestroy removes again; this
		/// one leaves _largeRenderer false, so small slot counts and unprefixed sprite names are
		/// used.
		/// </summary>
		public SigilManager() {
			IsPlayerSigilRenderingAvailable = false;
			RegisterEvents();

			// subscribe to kingdom sync
			// This ensures that we sigil the server has changed with every kingdom
			Events.Server.GameEvents.OnSyncComplete			            += OnKingdomSyncUpdate;
            Events.SigilManager.OnRenderTextureRecreateDelegate         += OnRenderTextureReinit;
		}

		/// <summary>
		/// With large set, slot counts come from MaxLargeImageCount, rendering adds
		/// SigilConfig.LargeSlotOffset to the slot, and sprite names get the "big" prefix.
		/// </summary>
		public SigilManager(bool large) {
			_largeRenderer = large;
			IsPlayerSigilRenderingAvailable = false;
			RegisterEvents();

			// subscribe to kingdom sync
			// This ensures that we sigil the server has changed with every kingdom
			Events.Server.GameEvents.OnSyncComplete			        += OnKingdomSyncUpdate;
			Events.SigilManager.OnRenderTextureRecreateDelegate		+= OnRenderTextureReinit;
		}

		/// <summary>
		/// Both the sync handler and the render-texture handler are removed here.
		/// </summary>
		public override void OnDestroy() {
			base.OnDestroy();

			Events.Server.GameEvents.OnSyncComplete -= OnKingdomSyncUpdate;
			Events.SigilManager.OnRenderTextureRecreateDelegate -= OnRenderTextureReinit;
		}

		public void OnScreenChangeEvent(bool fullscreen, int screenWidth, int screenHeight) {
			SetupRenderManagerIfRequired();
		}

        /// <summary>
        /// Refresh runs at once; the rerender is delayed by 0.1 seconds through a coroutine started
        /// on ClientSingleton.Instance.
        /// </summary>
        private void OnRenderTextureReinit()
        {
            Refresh();

            ClientSingleton.Instance.StartCoroutine(DelayRerenderSigils());
        }

        private IEnumerator DelayRerenderSigils()
        {
            yield return new UnityEngine.WaitForSeconds(0.1f);
            RerenderSigils();
        }

		public void ToggleDebugMode() {
			DebugEnabled = !DebugEnabled;
		}

		/// <summary>
		/// Counts entries that still sit on the dummy slot; reading freeSlots needs
		/// _freeRenderSlots to have been built by SetupRenderManagerIfRequired.
		/// </summary>
		public void GetDebugVars(out int configSize, out int dummySlots, out int freeSlots, out int renderQ) {
			configSize = _cachedSigilConfigs.Count;
			dummySlots = 0;
			foreach(var d in _cachedSigilConfigs.Values) {
				if(d.IsDummySlot()) {
					dummySlots++;
				}
			}
			freeSlots = _freeRenderSlots.Count;
			renderQ = sigilRenderQueue.Count;
		}

		public void SetPlayerSigilConfig(SigilConfig config, bool saveToServer) {
			SetupRenderManagerIfRequired();
			SetOrAddPlayerSigilConfig(config);

			if(saveToServer) {
				UploadPlayerSigilConfig();
			}
			
			RenderPlayerAndDummySigil();
		}

		public bool HasPlayerCustomSigilConfig() {
			return _playerDataSet != null;
		}

		/// <summary>
		/// Requires a player config to exist; it is serialized with SigilConfigConverter before
		/// being sent.
		/// </summary>
		public void UploadPlayerSigilConfig() {
			var serializedString = SigilConfigConverter.SigilConfig2String(_playerDataSet.SigilConfig);
			SettlementService.SetSigil(serializedString);
		}

		public SigilConfig GetPlayerSigilConfig() {
			return _playerDataSet.SigilConfig;
		}

		private bool DummySlotExists() {
			return _dummyDataSet != null;
		}

		public void ClearRenderQueue() {
			sigilRenderQueue.Clear();
		}

		/// <summary>
		/// On the first sync, when no player or dummy entry exists yet, the config comes from the
		/// server if one is configured, otherwise it is a default built from the kingdom name.
		/// Later syncs keep the local sigil unless the server has one.
		/// </summary>
		private void OnKingdomSyncUpdate()
		{
			if(!HasPlayerCustomSigilConfig() || !DummySlotExists()) {
				SigilConfig cfg = null;
				if (SettlementService.IsSigilConfigured()) {
					cfg = SigilConfigConverter.StringToSigilConfig(SettlementService.GetOurSigilConfig());
				} else {
					cfg = SigilConfigConverter.StringToSigilConfig(SigilConfig.GenerateDefaultSigil(SettlementService.GetKingdomName()));
				}

				SetOrAddPlayerSigilConfig(cfg);
			} else {
				if(!SettlementService.IsSigilConfigured()) {
					// use local sigil
					return;
				}

				// update only local sigil from server
				SigilConfig previousConfig = _playerDataSet.SigilConfig;
				SetOrAddPlayerSigilConfig(SigilConfigConverter.StringToSigilConfig(SettlementService.GetOurSigilConfig()));
				// The reference comparison works because SetOrAddPlayerSigilConfig swaps in the
				// new object only when its ConfigAsString differs; equal strings leave the old
				// reference and skip the rerender.
				if (previousConfig != _playerDataSet.SigilConfig) {
					RenderPlayerAndDummySigil();
				}
			}
		}

		/// <summary>
		/// With an existing player entry, the config is replaced only when the string differs, and
		/// nothing is rendered. On the first call it creates the player entry on slot 1 and the
		/// dummy entry on slot 0 with the dummy sigil, then renders both.
		/// </summary>
		private void SetOrAddPlayerSigilConfig(SigilConfig cfg) {
			
			if(HasPlayerCustomSigilConfig()) {
				if(!_playerDataSet.SigilConfig.ConfigAsString.Equals(cfg.ConfigAsString)) {
					_playerDataSet.SigilConfig = cfg;
				}
			} else {
				_playerDataSet = new SigilDataSet();
				
				// need to stay in Zone 0
				_playerDataSet.RenderSlotID = _PlayerSlotID;
				_playerDataSet.SigilConfig = cfg;

				_dummyDataSet = new SigilDataSet();
				_dummyDataSet.RenderSlotID = _DummySlotID;
				_dummyDataSet.SigilConfig  = SigilConfigConverter.StringToSigilConfig(SigilConfig.GenerateDummySigil());

				RenderPlayerAndDummySigil();
			}	
		}

		public bool IsPlayerSigilRenderingAvailable {
			get;
			private set;
		}

		/// <summary>
		/// Both renders pass force, since RenderSigil otherwise skips slots 0 and 1. Both entries
		/// must already have been created by SetOrAddPlayerSigilConfig.
		/// </summary>
		private void RenderPlayerAndDummySigil()
		{
			SetupRenderManagerIfRequired();

			// player sigil holds a reserved slot
			RenderSigil(_playerDataSet.SigilConfig, _playerDataSet.RenderSlotID, true);
			
			if (OnPlayerSigilChanged != null) {
				OnPlayerSigilChanged();
			}

			IsPlayerSigilRenderingAvailable = true;
			
			// dummy sigil holds the slot for all sigils of all users that don't have one yet
			RenderSigil(_dummyDataSet.SigilConfig, _dummyDataSet.RenderSlotID, true);		
		}

		/// <summary>
		/// If the prefab or its component is missing, an error is logged and the method returns
		/// early, leaving _sigilRenderer null and the free-slot stack unbuilt.
		/// </summary>
		private void SetupRenderManagerIfRequired()
		{	
			// if this fails => assets are broken
			if(_sigilRenderer == null)
			{	
				var loaded = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load(_RenderSetupPrefabName)) as UnityEngine.GameObject;
				
				if (loaded == null) {
					Logger.LogUi(LogLevel.ERROR, "SigilAtlasRenderer - failed to load Prefab from Resources: SigilAtlasRenderSetup");
					return;				
				}

				UnityEngine.Object.DontDestroyOnLoad(loaded);
				_sigilRenderer =  loaded.GetComponent<SigilAtlasRenderer>();

				if (_sigilRenderer == null) {
					Logger.LogUi(LogLevel.ERROR, "SigilAtlasRenderer - failed to get SigilAtlasRenderer Component from Prefab with name: SigilAtlasRenderSetup");
					return;
				}
			}

			// Pushing Max + 1 - i for i = 2 .. Max - 1 fills slots 2 .. Max - 1 so that pops come
			// out in ascending order; with MaxImageCount 10 the pushes are 9, 8, ..., 2 and the
			// first pop is 2.
			if (_freeRenderSlots == null) {
				// slot 0 is reserved for dummy
				// slot 1 is reserved for myself
				_freeRenderSlots = new Stack<int>();
				if (_largeRenderer) {
					for (int i = 2; i < _sigilRenderer.MaxLargeImageCount ; ++i) {
						_freeRenderSlots.Push(_sigilRenderer.MaxLargeImageCount + 1 - i);
					}
				} else {
					for (int i = 2; i < _sigilRenderer.MaxImageCount ; ++i) {
						_freeRenderSlots.Push(_sigilRenderer.MaxImageCount + 1 - i);
					}
				}
			}

		}

		private float lastClearTime = 0f;

		/// <summary>
		/// Each call does a bounded amount of work: at most two evictions and one queue item.
		/// </summary>
		public void RenderSigils() {

			try {

				// At most once every 4 seconds, stale keys are collected into removeList rather
				// than removed, because changing the dictionary while enumerating Keys would
				// throw. A later scan can queue a key again, and the ContainsKey check makes the
				// extra dequeue do nothing.
				if(UnityEngine.Time.time - lastClearTime > 4.0f) {
					lastClearTime = UnityEngine.Time.time;

					foreach(var userId in _cachedSigilConfigs.Keys) {
						var data = _cachedSigilConfigs[userId];

						if(UnityEngine.Time.time - data.LastRequestTime > 3.0f && data != _playerDataSet) {
							removeList.Enqueue(userId);
						}
					}
				}

				// UsedInWorldMap is cleared before ReleaseSigilImpl so that it frees the owned
				// slot or drops a dummy-linked entry.
				for(int i = 0, len = 2; i < len; i++) {

					if(removeList.Count > 0) {
						string key = removeList.Dequeue();
						if(_cachedSigilConfigs.ContainsKey(key)) {
							var set = _cachedSigilConfigs[key];
							set.UsedInWorldMap = false;
							ReleaseSigilImpl(key, set);
							_cachedSigilConfigs.Remove(key);
						}
                    }
				}

				// since each generation takes quite some time to complete and we need to wait for the render effect to complete 
				// only 1 sigil may be renderend at a time
				for (int qi = 0, renderCount = 1 ; qi < renderCount ; qi++) {
	                if (sigilRenderQueue.Count > 0) {
	                    SigilRenderQueueItem renderSigil = sigilRenderQueue.Dequeue();
						// A ready item renders its config into its slot, then every collected
						// callback gets the slot's sprite: "big" plus the slot for the large
						// renderer, otherwise the bare number, so slot 5 gives "big5" or "5".
						if(!renderSigil.waitingForCallback) {
							var dataSet = renderSigil.data;
			                RenderSigil(dataSet.SigilConfig, dataSet.RenderSlotID);
			                if (renderSigil.callback != null) {
			                	foreach(var callback2 in renderSigil.callback) {
			                    	if (callback2 != null) {
			                    		callback2(renderSigil.userID, GetAtlas().GetSprite((_largeRenderer ? "big" : string.Empty) + dataSet.RenderSlotID.ToString()));
			                    	}
			                    }
			                }
			            } else if(renderSigil.waitingForCallback && (UnityEngine.Time.time - renderSigil.createTime) > 100.0f) {
							string log = string.Empty;
	                   		if (renderSigil.data != null && renderSigil.data.RenderSlotID > SigilDataSet.UNUSED_SLOT_INDEX) {
								ReleaseSigilImpl(renderSigil.userID, renderSigil.data);
								log = ", cleared slot";
			                }
			                Logger.LogUi(LogLevel.ERROR, "RenderSigils: Sigil timed out" + log + ": " + renderSigil.userID);
				        } else {
				        	sigilRenderQueue.Enqueue(renderSigil);
				        }
				    }
				}
			
			} catch (Exception e) {
				Logger.LogUi(LogLevel.ERROR, "RenderSigils: " + e.Message);
				ClientSingleton.Instance.RavenClient.CaptureException(e);
			}
		}

		/// <summary>
		/// The own account counts as configured without a cache lookup; other users count only
		/// while they have a cache entry.
		/// </summary>
		public bool HasSigilConfig(string user) {
            if (string.IsNullOrEmpty(user))
            {
                return false;
            }

            if (user == Shared.Utility.Utilities.GetAccountId())
            {
                return true;
            }
 
			return _cachedSigilConfigs.ContainsKey(user);
		}

		/// <summary>
		/// Rebuilds the free-slot stack as SetupRenderManagerIfRequired does, force-renders the
		/// player and dummy sigils, and blanks every slot an entry owns. It then empties the queue
		/// and cache so later requests start over. _sigilRenderer and both entries must exist.
		/// </summary>
		public void RerenderSigils() {
			if (_freeRenderSlots == null)
			{
				_freeRenderSlots = new Stack<int>();
			}

			_freeRenderSlots.Clear();
			if (_largeRenderer) {
				for (int i = 2; i < _sigilRenderer.MaxLargeImageCount ; ++i) {
					_freeRenderSlots.Push(_sigilRenderer.MaxLargeImageCount + 1 - i);
				}
			} else {
				for (int i = 2; i < _sigilRenderer.MaxImageCount ; ++i) {
					_freeRenderSlots.Push(_sigilRenderer.MaxImageCount + 1 - i);
				}
			}

			RenderSigil(_playerDataSet.SigilConfig, _playerDataSet.RenderSlotID, true);
			RenderSigil(_dummyDataSet.SigilConfig, _dummyDataSet.RenderSlotID, true);

			foreach (var dataEntry in _cachedSigilConfigs) {
				// Dummy-linked entries share slot 0, which was just rerendered, so only entries
				// with a slot of their own are blanked.
				if (!dataEntry.Value.LinkedToDummySlot) {
					if (dataEntry.Value.RenderSlotID > SigilDataSet.UNUSED_SLOT_INDEX) {
						RenderSigil(emptySigilConfig, dataEntry.Value.RenderSlotID, true);
					}
				}
			}
			ClearRenderQueue();
			_cachedSigilConfigs.Clear();
		}

		/// <summary>
		/// Without force, slots 0 and 1 are never overwritten, so routine renders cannot replace
		/// the player or dummy sigil.
		/// </summary>
		private void RenderSigil(SigilConfig config, int slotId, bool force = false) {
			if (!force) {
				if (slotId == _PlayerSlotID || slotId == _DummySlotID) {
					return;
				}
			}
			_sigilRenderer.RenderConfigToSlot(config, _largeRenderer ? SigilConfig.LargeSlotOffset + slotId : slotId);
		}

		/// <summary>
		/// Does nothing while the entry is marked UsedInWorldMap. An owned slot is pushed back onto
		/// the stack and blanked; an entry on the dummy slot or on no slot is removed from the
		/// cache. Either way the entry ends with RenderSlotID -1.
		/// </summary>
		private void ReleaseSigilImpl(string userId, SigilDataSet set) {
			bool removeEntry = false;
			if (!set.UsedInWorldMap) {
				if (set.RenderSlotID != _DummySlotID && set.RenderSlotID != SigilDataSet.UNUSED_SLOT_INDEX) {
					_freeRenderSlots.Push(set.RenderSlotID);
					RenderSigil(emptySigilConfig, set.RenderSlotID);
				} else {
					set.LinkedToDummySlot = false;
					removeEntry = true;
				}
				set.RenderSlotID = SigilDataSet.UNUSED_SLOT_INDEX;

				if (removeEntry)
				{
					if (_cachedSigilConfigs.ContainsKey(userId)) {
						_cachedSigilConfigs.Remove(userId);
					}
				}
			}
		}

		private Queue<string> removeList = new Queue<string>();

		/// <summary>
		/// Handles the asynchronous KingdomInfoService reply; replies for users no longer in the
		/// cache are ignored.
		/// </summary>
		private void KingdomInfoRecieved(string userId, KingdomInfo kingdomInfo) {
			if(_cachedSigilConfigs.ContainsKey(userId)) {
				var dataSet 		= _cachedSigilConfigs[userId];
				if(kingdomInfo != null) {
                    dataSet.Name = kingdomInfo.Name;

					// For an entry still linked to the dummy, the config is chosen in this order:
					// the sigil string from the info if present, else a default from the kingdom
					// name when IsDefault is false, else a default from the user ID, which also
					// becomes the name.
					if(dataSet.LinkedToDummySlot) {
						if(!string.IsNullOrEmpty(kingdomInfo.Sigil)) {
							dataSet.SigilConfig = SigilConfigConverter.StringToSigilConfig(kingdomInfo.Sigil);
						}
						else if(!kingdomInfo.IsDefault) {
							dataSet.SigilConfig = SigilConfigConverter.StringToSigilConfig(SigilConfig.GenerateDefaultSigil(kingdomInfo.Name));
						}
						else {
							dataSet.Name = userId;
							dataSet.SigilConfig = SigilConfigConverter.StringToSigilConfig(SigilConfig.GenerateDefaultSigil(userId));
						}
					}
				}
				
				dataSet.LinkedToDummySlot = false;

				// should have slot now ... request may otherwise have timed out and deleted the slot when it came in late
				if(!dataSet.HasSlot()) {
					int freeSlot = 0;
					if(TakeNextFreeSlot(out freeSlot)) {
						dataSet.RenderSlotID = freeSlot;
					}
				}
				
				// update the item that is waiting for this info callback -> no longer wait
				foreach(var item in sigilRenderQueue) {
					if(item.userID == userId) {
						item.data = dataSet;
						item.waitingForCallback = false;
						break;
					}
				}

				// if building a 0 slot then we set this for the case that the request timed out waiting for this callback answer
				dataSet.LinkedToDummySlot = dataSet.RenderSlotID == _DummySlotID;
			}
		}

		/// <summary>
		/// Requests the sigil. If in cache already, callback is directly executed, 
		/// otherwise first the dummy dataset is assigned, kingdominformation gets requested async and queued to render then.
		/// When the kingdominformation arrives and a slot is available a callback is thrown
		///
		/// This does not update the content of a sigil with a callback after assignign the rendered information from the server
		/// </summary>
		/// <param name="userID">User I.</param>
		/// <param name="callback">Callback.</param>
		public void RequestSigil(string userID, SetSigilCallBack callback) {
			if(string.IsNullOrEmpty(userID) || KingdomInfoService == null) {
				return;
			}
			
			SetupRenderManagerIfRequired();

			// The player's own sigil is answered straight from slot 1 without touching the cache
			// or queue.
			if(userID.Equals(SettlementService.GetUserId())) {
				// kingdom info service is incapable of retrieving our sigil config
				if (callback != null) {
					callback(userID, GetAtlas().GetSprite((_largeRenderer ? "big" : string.Empty) + _playerDataSet.RenderSlotID.ToString()));
				}
				return;
			}

			SigilDataSet dataSet = null;
			// cache check
			if(!_cachedSigilConfigs.ContainsKey(userID)) {
				// prepare config as dummy
				dataSet = new SigilDataSet();
				// A new entry starts on the dummy slot and shares the dummy's config object.
				dataSet.RenderSlotID = _dummyDataSet.RenderSlotID;
				dataSet.SigilConfig = _dummyDataSet.SigilConfig;
				dataSet.LinkedToDummySlot = true;
				
				_cachedSigilConfigs.Add(userID, dataSet);
			}

			dataSet = _cachedSigilConfigs[userID];

			// Marking the entry used and stamping the time keeps RenderSigils from evicting it for
			// the next 3 seconds.
			dataSet.UsedInWorldMap = true;
            dataSet.LastRequestTime = UnityEngine.Time.time;

			// Entries on slot 0 (dummy) or -1 (released) try to claim a slot. If the stack is
			// empty, the entry keeps its current slot, nothing is queued and the callback is not
			// called.
			if(dataSet.RenderSlotID <= _PlayerSlotID) {
				int freeSlot = 0;
				if(TakeNextFreeSlot(out freeSlot)) {
					dataSet.RenderSlotID = freeSlot;
					
					SigilRenderQueueItem queItem = new SigilRenderQueueItem();
					queItem.callback.Add(callback);
					queItem.data = dataSet;
					queItem.userID = userID;
					queItem.createTime = UnityEngine.Time.time;
					
					sigilRenderQueue.Enqueue(queItem);						
					// The item is enqueued before the request, so KingdomInfoRecieved finds it
					// even if the reply arrives during this call.
					KingdomInfoService.Request(userID, KingdomInfoRecieved, false);
				}
            } else {
				// check if it is waiting in queue and doesnt have the same callback in there already
				bool found = false;
				
				foreach(var item in sigilRenderQueue) {
					if(item.userID == userID) {
						// check if callback not added yet
						if(!item.callback.Contains(callback)) {
							item.callback.Add(callback);
						}
						found = true;
						break;
					}
				}

				// An entry that owns a slot and is not queued has been rendered, so the callback
				// gets that slot's sprite at once.
				if(!found) {
					// already there
					if (callback != null) {
						callback(userID, GetAtlas().GetSprite((_largeRenderer ? "big" : string.Empty) + dataSet.RenderSlotID.ToString()));
					}
				}
			}
		}

		/// <summary>
		/// Returns false with index 0 when no slot is free; slots pushed back by ReleaseSigilImpl
		/// are handed out before ones never used.
		/// </summary>
		private bool TakeNextFreeSlot(out int index) {
			index = 0;
			if(_freeRenderSlots.Count == 0) {
				return false;
			}
			
			index = _freeRenderSlots.Pop();
			return true;
		}
		
		/// <summary>
		/// Looks up the UIAtlas on the renderer's GameObject on every call, so _sigilRenderer must
		/// be set.
		/// </summary>
		public UIAtlas GetAtlas()
		{
			return _sigilRenderer.GetComponent<UIAtlas>();
		}

		public UnityEngine.Material GetAtlasMaterial()
		{
			return GetAtlas().spriteMaterial;
		}
	}
}
