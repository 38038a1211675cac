/*
 * Hosts the 3D backdrop and item preview shown behind the crafting UI panels. Start reads scene
 * arguments from TransitionManager, picks a SceneMode, and LoadScene builds the matching backdrop
 * through Add3DScene and opens the matching panel. OnEnable subscribes to screen, tab, item,
 * touch, drag and UI-shown events and starts two coroutines: one exits the additive scene once no
 * UI overlays remain, the other spins the previewed item. Backdrops are registered in the state
 * manager's SceneComponents under fixed keys, and ClearOldScene finds and destroys them by those
 * keys, so those keys must match in both places.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Services;
using TransitionManager = Belvevik.Kotr.Services.TransitionManager;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client;
using Belvevik.Kotr.Events;

using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using System;

public class CraftingScene : MediatedUi
{
	[SerializeField] private GameObject _craftingItemGroup;
	/// <summary>
	/// Auto-rotation speeds in degrees per second; RotateItem moves from the start speed to the end
	/// speed over two seconds.
	/// </summary>
	private float _startRotSpeed = 10;
	private float _endRotSpeed = 40;

	private float _realignStartRotSpeed = 20;
	private float _realignEndRotSpeed = 60;

	public enum SceneMode 
	{
		LootCollection, 
		MaterialRefinement,
		ItemInventory,
		RecipeList,
		Chests
	}
	
	/// <summary>
	/// The current mode decides which backdrop exists, which panel LoadScene opens and what
	/// CloseSceneWhenNoWindows passes on exit.
	/// </summary>
	CraftingScene.SceneMode _mode;
	
	Materials_Camera _materialEffectsController;
	GameObject _lootCollectTable;
	GameObject _itemInventoryBG;
	GameObject _recipeBG;
	
	IUIStateManager _stateManager;
	private int _commanderId;

	#region event_handling

	void OnEnable()
	{
		// Each subscription removes the handler before adding it, so repeated enables do not call
		// a handler twice.
		Belvevik.Kotr.Events.Screen.OnScreenSizeChangeDelegate -= OnScreenSizeChange;
		Belvevik.Kotr.Events.Screen.OnScreenSizeChangeDelegate += OnScreenSizeChange;

		Crafting.OnChangeItemDelegate -= OnChangeItem;
		Crafting.OnChangeItemDelegate += OnChangeItem;

		CraftingScreenEvents.OnScreenTabChange -= OnCraftingScreenTabSwitch;
		CraftingScreenEvents.OnScreenTabChange += OnCraftingScreenTabSwitch;

		ItemInfoWidgetEvents.OnTouchItemDelegate -= OnTouchItem;
		ItemInfoWidgetEvents.OnTouchItemDelegate += OnTouchItem;

		ItemInfoWidgetEvents.OnItemDragDelegate -= OnDragItem;
		ItemInfoWidgetEvents.OnItemDragDelegate += OnDragItem;

		Belvevik.StateManager.Client.Events.UIStateManagerEvents.OnUIShownDelegate -= OnUIShow;
		Belvevik.StateManager.Client.Events.UIStateManagerEvents.OnUIShownDelegate += OnUIShow;

		// Both coroutines belong to this component and stop when it is disabled; OnDisable also
		// clears pollingToClose.
		StartCoroutine(CloseSceneWhenNoWindows());
		StartCoroutine(RotateItem());
	}

	void OnUIShow(string resId)
	{
		// The camera behind this scene stays enabled only while the CraftingScreen panel is on the
		// state manager's stack.
		GetComponent<CameraRectClipper>().TargetCamera.enabled = _stateManager.GetFromStack(CraftingScreen.RES_ID) != null;
	}
	
	void OnDisable()
	{
		pollingToClose = false;
		ClearOldScene();
		if (_stateManager != null)
		{
			// The null check covers a disable before Start has assigned _stateManager.
			_stateManager.UICacheManager.Unload(CraftingScreen.RES_ID);
		}

		Belvevik.Kotr.Events.Screen.OnScreenSizeChangeDelegate -= OnScreenSizeChange;

		CraftingScreenEvents.OnScreenTabChange -= OnCraftingScreenTabSwitch;
		Crafting.OnChangeItemDelegate -= OnChangeItem;
		ItemInfoWidgetEvents.OnTouchItemDelegate -= OnTouchItem;
		ItemInfoWidgetEvents.OnItemDragDelegate -= OnDragItem;
		Belvevik.StateManager.Client.Events.UIStateManagerEvents.OnUIShownDelegate -= OnUIShow;
	}

	void OnScreenSizeChange(Belvevik.Kotr.Services.ScreenInfo oldScreenInfo, Belvevik.Kotr.Services.ScreenInfo newScreenInfo)
	{
		try
		{
			// Blockers are sized to the screen in pixels times the UIRoot scale, for example 1920
			// × 0.5 = 960 wide. Any exception, such as from a missing UIRoot, is swallowed and the
			// blockers keep their old size.
			float uIRootScale = FindObjectOfType<UIRoot>().activeScale;
			_stateManager.SetFullScreenBlockers(UnityEngine.Screen.width * uIRootScale, UnityEngine.Screen.height * uIRootScale);
		}
		catch (Exception)
		{

		}
	}

	GameObject _currentItem;

	float _currXAxisRotation;

	/// <summary>
	/// Turning off auto-rotation here keeps RotateItem from acting on an item that is being
	/// replaced; it only happens when an item existed.
	/// </summary>
	void ClearItem()
	{
		if (_currentItem != null)
		{
			NGUITools.Destroy(_currentItem);
			_currentItem = null;
			_shouldAutoRotateItem = false;
		}
	}

	void OnCraftingScreenTabSwitch(CraftingScreen.Tab tab)
	{
		switch (tab)
		{
			// ITEMS and ASSIGN_ITEMS share one backdrop, which is rebuilt only when the mode
			// actually changes, so switching between these two tabs keeps it. ASSIGN_ITEMS also
			// drops the previewed item.
			case CraftingScreen.Tab.ITEMS:
			case CraftingScreen.Tab.ASSIGN_ITEMS:
				if (_mode != SceneMode.ItemInventory)
				{
					_mode = SceneMode.ItemInventory;
					Add3DScene(_mode);
				}
				if (tab == CraftingScreen.Tab.ASSIGN_ITEMS)
				{
					ClearItem();
				}
				break;
			case CraftingScreen.Tab.MATERIALS:
				if (_mode != SceneMode.MaterialRefinement)
				{
					_mode = SceneMode.MaterialRefinement;
					Add3DScene(_mode);
				}
				break;
			case CraftingScreen.Tab.BLACKSMITH:
				if (_mode != SceneMode.RecipeList)
				{
					_mode = SceneMode.RecipeList;
					Add3DScene(_mode);
				}
				break;
			case CraftingScreen.Tab.CHESTS:
				// Unlike the other tabs, CHESTS rebuilds the backdrop even when already in Chests
				// mode.
				_mode = SceneMode.Chests;
				Add3DScene(_mode);
				break;
		}
	}

	/// <summary>
	/// Works only in ItemInventory mode. Any previous model is removed first, and a null item
	/// leaves the preview empty. Otherwise the item's asset path comes from the crafting manifest,
	/// and the model is instantiated under _craftingItemGroup at local z = 2, put into its
	/// inventory placement state, and set to auto-rotate.
	/// </summary>
	void OnChangeItem(ItemInfo item)
	{
		if (_mode != SceneMode.ItemInventory)
		{
			Debug.LogError("Cant show item as not in SceneMode.ItemInventory");
			return;
		}

		ClearItem();

		if (item == null)
		{
			return;
		}

		string path = ClientSingleton.Instance.CraftingManifestManager.GetAssetPathForItemId(item.ItemId);
		_currentItem = (GameObject)Instantiate(ClientSingleton.Instance.AssetBundleManager.LoadAsset(path, typeof(UIAtlas)));
		_currentItem.transform.parent = _craftingItemGroup.transform;
		_currentItem.transform.localPosition = new Vector3(0,0,2);
		_currentItem.transform.localScale = Vector3.one;
		_currentItem.transform.localRotation = Quaternion.identity;
		_currentItem.GetComponent<ItemPlacementHelper>().SetAndApplyState(ItemPlacementHelper.State.inventory);

		_shouldAutoRotateItem = true;
	}

	private bool _shouldAutoRotateItem;
	private float _currTime = 0;

	/// <summary>
	/// A touch pauses auto-rotation and cancels any pending restart. A release schedules
	/// RestartAutoRotation one second later by method name, so renaming that method silently stops
	/// the restart.
	/// </summary>
	void OnTouchItem(bool touch)
	{
		if (touch)
		{
			CancelInvoke("RestartAutoRotation");
			_shouldAutoRotateItem = false;
		}
		else
		{
			Invoke("RestartAutoRotation", 1);
		}
	}

	void RestartAutoRotation()
	{
		_shouldAutoRotateItem = true;
		_currXAxisRotation = 0;
	}

	/// <summary>
	/// A horizontal drag spins the holder about world up, and a vertical drag tilts it about world
	/// right. The tilt limits come from ItemPlacementHelper, clamped to 0–180 degrees; when both
	/// limits are zero the tilt is free.
	/// </summary>
	void OnDragItem(Vector2 delta)
	{
		if (_currentItem == null)
		{
			return;
		}
		ItemPlacementHelper itemHelper = _currentItem.GetComponent<ItemPlacementHelper>();
		float minX = 0.0f;
		float maxX = 0.0f;
		if (itemHelper != null)
		{
			minX = _currentItem.GetComponent<ItemPlacementHelper>().MinXAxisRotation;
			maxX = _currentItem.GetComponent<ItemPlacementHelper>().MaxXAxisRotation;
			minX = Mathf.Clamp(minX, 0.0f, 180.0f);
			maxX = Mathf.Clamp(maxX, 0.0f, 180.0f);
		}
		
		maxX = Mathf.Max(maxX, minX);
		minX = Mathf.Max(maxX, minX);
		
		Transform itemHolder = itemHelper.itemHolder;

		itemHolder.Rotate(Vector3.up, -delta.x, Space.World);
			
		
		if (Mathf.Approximately(maxX, 0.0f) && Mathf.Approximately(minX, 0.0f))
		{
			itemHolder.Rotate(Vector3.right, delta.y, Space.World);
		}
		else
		{
			itemHolder.Rotate(Vector3.right, delta.y, Space.World);
		
			// The tilt is the angle between the holder's up and world up; direction tells whether
			// the holder's up leans toward −Z.
			float theangle = Mathf.Acos(Vector3.Dot(itemHolder.up,Vector3.up)) * Mathf.Rad2Deg;
			float direction = Vector3.Dot(-Vector3.forward, itemHolder.up);
			bool up = direction > 0.0f; 
			
			Vector3 normDot = Vector3.Cross(Vector3.up, itemHolder.up).normalized;
			// Over the limit, the holder is rotated back about the axis between world up and its
			// own up. For example, maxX = 30 and an angle of 35 give DeltaAngle = 5, and the −5
			// degree turn brings the tilt back to 30.
			if(!Mathf.Approximately(maxX, 0.0f) && up && (theangle > maxX))
			{
				itemHolder.Rotate(normDot,-Mathf.DeltaAngle(maxX,theangle), Space.World);
				
			}
			
			if(!Mathf.Approximately(minX, 0.0f) && !up && (theangle > minX))
			{
				itemHolder.Rotate(normDot, -Mathf.DeltaAngle(minX, theangle), Space.World);
			}
		}
	}		
	
	/// <summary>
	/// Runs for as long as the component is enabled. While rotation is paused, _currTime follows
	/// the clock, so after a restart the speed runs again from 10 to 40 degrees per second over the
	/// window _currTime to _currTime + 2.
	/// </summary>
	IEnumerator RotateItem()
	{
		_currTime = Time.time;
		while (true)
		{
			if (_shouldAutoRotateItem)
			{
				if (_currentItem != null)
				{
					float speed = Utilities.LinearMap(Time.time, _currTime, _currTime + 2, _startRotSpeed, _endRotSpeed);
					_currentItem.transform.Rotate(Vector3.up, Time.deltaTime * -speed, Space.World);
					
					
					// AngleAxis with angle 0 is the identity, so any leftover X tilt is slerped
					// back toward identity at a rate of deltaTime × speed.
					if(!Mathf.Approximately(_currentItem.transform.localEulerAngles.x, 0.0f))
					{
						if(Mathf.Abs(_currentItem.transform.localEulerAngles.x) > 0.01f)
						{
							_currentItem.transform.rotation = Quaternion.Slerp(_currentItem.transform.rotation, Quaternion.AngleAxis(0, _currentItem.GetComponent<ItemPlacementHelper>().inventroyTransform.right), Time.deltaTime * speed);
						}
					}
				}
			}
			else
			{
				_currTime = Time.time;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Does nothing for a missing key. Otherwise it destroys the object and removes the key so a
	/// later lookup does not find the destroyed transform.
	/// </summary>
	void DestroyObject(string sceneCompKey)
	{
		if (_stateManager.SceneComponents.ContainsKey(sceneCompKey))
		{
			NGUITools.Destroy(_stateManager.SceneComponents[sceneCompKey].gameObject);
			_stateManager.SceneComponents.Remove(sceneCompKey);
		}
	}
	
	/// <summary>
	/// Removes every backdrop whatever the mode, plus the previewed item, so only one backdrop
	/// exists after Add3DScene.
	/// </summary>
	void ClearOldScene()
	{
		DestroyObject("Material_Refinement_Transform");
		_materialEffectsController = null;
		DestroyObject("Loot_Collect_Transform");		
		_lootCollectTable = null;
		DestroyObject("Item_Inventory_Transform");
		_itemInventoryBG = null;
		DestroyObject("Book_BG_Transform");
		_recipeBG = null;
		ClearItem();
	}
	
	/// <summary>
	/// Each branch instantiates its asset as a child of this object at the origin with unit scale
	/// and stores its transform under the key ClearOldScene uses. ItemInventory and Chests share
	/// the Item_Inventory backdrop.
	/// </summary>
	void Add3DScene(SceneMode mode)
	{
		ClearOldScene();
		
		if(mode == SceneMode.MaterialRefinement)
		{	
			if(_materialEffectsController == null) {
				GameObject bgResource = ClientSingleton.Instance.AssetBundleManager.LoadAsset("craftingScene/Material_Refinement", typeof(UIAtlas)) as GameObject;
			
				GameObject bg = Instantiate(bgResource) as GameObject;
				bg.transform.parent = this.transform;
				bg.transform.localPosition = Vector3.zero;
				bg.transform.localScale = Vector3.one;
	
				_materialEffectsController = bg.GetComponentInChildren<Materials_Camera>();
				
				_stateManager.SceneComponents["Material_Refinement_Transform"] = bg.transform;
			}
		} 
		else if(mode == SceneMode.LootCollection)
		{
			GameObject bgResource = ClientSingleton.Instance.AssetBundleManager.LoadAsset("craftingScene/Loot_Collect", typeof(UIAtlas)) as GameObject;
			this._lootCollectTable = Instantiate(bgResource) as GameObject;
			this._lootCollectTable.transform.parent = this.transform;
			this._lootCollectTable.transform.localPosition = Vector3.zero;
			this._lootCollectTable.transform.localScale = Vector3.one;
			
			_stateManager.SceneComponents["Loot_Collect_Transform"] = _lootCollectTable.transform;
		}
		else if(mode == SceneMode.ItemInventory || mode == SceneMode.Chests)
		{
			GameObject bgResource = ClientSingleton.Instance.AssetBundleManager.LoadAsset("craftingScene/Item_Inventory", typeof(UIAtlas)) as GameObject;
			this._itemInventoryBG = Instantiate(bgResource) as GameObject;
			this._itemInventoryBG.transform.parent = this.transform;
			this._itemInventoryBG.transform.localPosition = Vector3.zero;
			this._itemInventoryBG.transform.localScale = Vector3.one;
			
			_stateManager.SceneComponents["Item_Inventory_Transform"] = _itemInventoryBG.transform;
		}
		else if(mode == SceneMode.RecipeList)
		{
			GameObject bgResource = ClientSingleton.Instance.AssetBundleManager.LoadAsset("craftingScene/Book_BG", typeof(UIAtlas)) as GameObject;
			this._recipeBG = Instantiate(bgResource) as GameObject;
			this._recipeBG.transform.parent = this.transform;
			this._recipeBG.transform.localPosition = Vector3.zero;
			this._recipeBG.transform.localScale = Vector3.one;
			
			_stateManager.SceneComponents["Book_BG_Transform"] = _recipeBG.transform;
		}
	}
	
	/// <summary>
	/// Public entry point that rebuilds the backdrop and opens a new panel for the given mode.
	/// </summary>
	public void ChangeMode(SceneMode mode)
	{
		_mode = mode;
		LoadScene();
	}
	
	void LoadScene()
	{
		TransitionManager tm = ClientSingleton.Instance.TransitionManager;
		
		Add3DScene(_mode);
		
		ControllerData data = new ControllerData();
		data.TypeOfUI = UITypes.PANEL;
		data.CloseOnBgClick = false;
		data.AutoAckNotifications = false;
        data.IgnoreBackButton = false;
        data.Animated = false;
		
		// Scene arguments are unboxed with an (int) cast, so they must be stored as boxed ints or
		// the cast throws. A missing chestId or item_id becomes 0.
		switch (_mode) 
		{
			case SceneMode.LootCollection:
				// _commanderId is kept because CloseSceneWhenNoWindows passes it to the commanders
				// screen on exit.
				_commanderId = 0;
				object scene_arg = tm.GetSceneArg("commanderId");
				if (scene_arg != null)
				{
					_commanderId = (int)scene_arg;
				}

				GameObject collectLootScreen = _stateManager.InstantiateUI("CollectLootScreen", data, _commanderId);
				_stateManager.ShowUI(collectLootScreen);
				break;
			case SceneMode.MaterialRefinement:
                GameObject materialScreen = _stateManager.InstantiateUI("CraftingScreen", data, CraftingScreen.Tab.MATERIALS);
                _stateManager.ShowUI(materialScreen);
				break;
			case SceneMode.ItemInventory:
				object obj = tm.GetSceneArg("commanderId");
				GameObject commanderItemScreen = null;
				// With a commanderId the panel opens on ASSIGN_ITEMS for that commander; without
				// one it opens on ITEMS.
				if (obj != null)
				{
					int commanderId = (int)obj;
					commanderItemScreen = _stateManager.InstantiateUI("CraftingScreen", data, CraftingScreen.Tab.ASSIGN_ITEMS, commanderId);
				}
				else
				{
					commanderItemScreen = _stateManager.InstantiateUI("CraftingScreen", data, CraftingScreen.Tab.ITEMS);
				}
                _stateManager.ShowUI(commanderItemScreen);
				break;
			case SceneMode.Chests:
				int chestId = 0;
				object chestObj = tm.GetSceneArg("chestId");
				if (chestObj != null)
				{
					chestId = (int)chestObj;
				}
				GameObject chestScreen = _stateManager.InstantiateUI("CraftingScreen", data, CraftingScreen.Tab.CHESTS, chestId);
				_stateManager.ShowUI(chestScreen);
				break;
			case SceneMode.RecipeList:
				int itemId = 0;
				object itemIdObj = tm.GetSceneArg("item_id");
				if (itemIdObj != null)
				{
					itemId = (int)itemIdObj;
				}
				GameObject blackSmithScreen = _stateManager.InstantiateUI("CraftingScreen", data, CraftingScreen.Tab.BLACKSMITH, itemId);
				_stateManager.ShowUI(blackSmithScreen);
				break;
		}
	}
	
	void Start()
	{
		TransitionManager tm = ClientSingleton.Instance.TransitionManager;
		_stateManager = ClientSingleton.Instance.UIStateManager;

		float uIRootScale = FindObjectOfType<UIRoot>().activeScale;
		_stateManager.SetFullScreenBlockers(UnityEngine.Screen.width * uIRootScale, UnityEngine.Screen.height * uIRootScale);

		_mode = SceneMode.LootCollection;
		
		object scene_mode = tm.GetSceneArg("scene_mode");
		if(scene_mode != null)
		{
			// The argument is unboxed as int and then cast, so 1 selects MaterialRefinement; with
			// no argument the mode stays LootCollection.
			_mode = (SceneMode)(int)scene_mode;
		}

		LoadScene();
		
		// The arguments are cleared only after LoadScene, because LoadScene still reads
		// commanderId, chestId and item_id.
		tm.ClearSceneArgs();
	}
	
	/// <summary>
	/// When resuming a session, close all open game windows.
	/// </summary>
	private void OnApplicationPause(bool paused)
	{
		if(!paused)
		{
			// The coroutine runs on ClientSingleton.Instance rather than on this component, so it
			// does not depend on this object staying enabled.
			ClientSingleton.Instance.StartCoroutine(ClientSingleton.Instance.UIStateManager.CloseAllOpenUI());
		}
	}
	
	private bool pollingToClose;
	private IEnumerator CloseSceneWhenNoWindows()
	{
		pollingToClose = true;
		while(pollingToClose)
		{
			// give the user a second to open another window if they want to
			yield return new WaitForSeconds(1f);
			// Once no overlays remain, the additive scene is exited. From LootCollection it asks
			// for CommandersScreen in army management mode, focused on the stored commander; other
			// modes pass null arguments. It then waits another second before polling again.
			if(ClientSingleton.Instance.UIStateManager.GetUIOverlayCount() == 0)
			{
				Dictionary<string, object> args = null;
				if(_mode == SceneMode.LootCollection)
				{
					args = new Dictionary<string, object>();
					CommanderScreenArgs comArgs = new CommanderScreenArgs();
					comArgs.commanderIdToShow = _commanderId;
					comArgs.mode = CommandersScreen.ScreenMode.ARMY_MANAGEMENT;
					args.Add("panel_to_open", "CommandersScreen");
					args.Add("panel_arg", comArgs);
				}
				
				ClientSingleton.Instance.TransitionManager.ExitAdditiveScene(false, args);
				yield return new WaitForSeconds(1f);
			}
		}
	}

	void Update()
	{
		const int MAX_ITEMS_PER_FRAME = 2;
		const int MAX_ITEMS_TO_ADD_PER_SECOND = 3;
		
		// Calls RenderCraftItems every frame with the limits 2 and 3, named per frame and per
		// second.
		ClientSingleton.Instance.CraftItemManager.RenderCraftItems(MAX_ITEMS_PER_FRAME, MAX_ITEMS_TO_ADD_PER_SECOND);
	}

	#endregion
}
