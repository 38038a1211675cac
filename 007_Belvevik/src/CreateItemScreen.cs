/*
 * Runs the crafting result sequence for one item. InitUIFromCache takes the item data, builds a 3D
 * anvil scene with the item's mesh and texture, and hides every panel. ShowUI then starts
 * StartCrafting, which sends the craft request, fades panels on fixed delays, and shows the
 * success or failure view with an XP or level-up animation. The return buttons act only once a
 * result panel is fully visible, and ReturnUIToCache destroys the created objects and removes the
 * click handlers.
 */
using UnityEngine;
using System.Collections;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Model.Items;
using Belvevik.Shared.UI;
using Belvevik.StateManager.Client;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Services;

public class CreateItemScreen : MediatedUi, Belvevik.StateManager.API.IUIManaged
{
	[SerializeField] private UIPanel _successHolder;
	[SerializeField] private UIPanel _successButtonHolder;
	[SerializeField] private UIPanel _failHolder;
	[SerializeField] private UIPanel _backToCraftHolder;
	[SerializeField] private UIPanel _chanceHolder;
	[SerializeField] private UIPanel _titlePanel;
	[SerializeField] private UIEventListener _returnToCrafting1;
	[SerializeField] private UIEventListener _returnToCrafting2;
	[SerializeField] private UIEventListener _viewItem;
	[SerializeField] private CraftSpriteController _lostMaterial;
	[SerializeField] private UILabel _itemName;
	[SerializeField] private UILabel _itemLevelLabel;
	[SerializeField] private UILabel _chanceLabel;
	[SerializeField] private PrefabInstantiator _blacksmithXpHolder;
	
	private BlacksmithXpWidget _blacksmithXpAnimWidget;
	private GameObject _3dScene;
	private RefCreateItemHolder _3dSceneReferences;
	private GameObject _loadedMesh;
	private int _itemId;
	private int _itemLevel;
	private int _stoneLevel;
	private int _chanceToCraft;
	private ItemInfo _item;
	/// <summary>
	/// Blacksmith XP captured when crafting starts; XpDiff subtracts it from the current value.
	/// </summary>
	private long _xpBefore;
	/// <summary>
	/// Tunable timings: ShowUIDelay is the pause after the camera animation before the result
	/// panels appear, with one extra second on failure.
	/// </summary>
	public float MinDuration = 1.0f;
	public float ShowUIDelay = 2.0f;

	protected override void Awoken()
	{
		base.Awoken();	
		// StartCrafting later casts _mediator to CreateItemScreenMediator to read level-up data,
		// so the mediator created here must be of that type.
		_blacksmithXpAnimWidget = _blacksmithXpHolder.InstantiatePrefab<BlacksmithXpWidget>();
		_mediator = new CreateItemScreenMediator(this);
	}
	
	/// <summary>
	/// Each frame adds deltaTime / speedInSeconds, so speedInSeconds is the length of a full fade
	/// from 0; at 60 frames per second and 1.0 s, each step adds about 0.0167. Clamp01 lets alpha
	/// reach exactly 1, which ends the loop.
	/// </summary>
	IEnumerator FadeInPanel(UIPanel panel, float speedInSeconds)
	{
		while(panel.alpha < 1.0f)
		{
			panel.alpha = Mathf.Clamp01(panel.alpha + Time.deltaTime / speedInSeconds);
			yield return null;
		}
	}
	
	IEnumerator FadeOutPanel(UIPanel panel, float speedInSeconds)
	{
		while(panel.alpha > 0.0f)
		{
			panel.alpha = Mathf.Clamp01(panel.alpha - Time.deltaTime / speedInSeconds);
			yield return null;
		}
	}

	/// <summary>
	/// Example: 1200 XP before crafting and 1350 now gives 150 for the XP animation.
	/// </summary>
	private long XpDiff
	{
		get
		{
			return CraftingService.GetBlackSmithXP() - _xpBefore;
		}
	}
	
	IEnumerator StartCrafting()
	{
		// The craft callbacks write both flags; an error sets only resultReceived, so succeeded
		// stays false and the failure path runs.
		bool resultReceived = false;
		bool succeeded = false;
		_xpBefore = CraftingService.GetBlackSmithXP();
		int levelBefore = CraftingService.GetBlackSmithLevel();
		int levelAfter = levelBefore;
		CraftingService.CraftItem(_itemId, _itemLevel, _stoneLevel, new CallbackContainer<CraftResult>(
			new OnSuccess<CraftResult>( craftResult => 
				{ 
					resultReceived = true;
					succeeded = craftResult.CraftSuccessful;
					// A lost material is shown using a debug item built from the returned id at
					// the crafted item's level.
					if(craftResult.MaterialLost.HasValue) {
						_lostMaterial.SetupItem(ItemInfo.CreateDebugItem(craftResult.MaterialLost.Value, ItemType.MATERIAL, _itemLevel));
					}
				}), 
			new OnError( (error) => { resultReceived = true; } )));

		float time = Time.time;
		
		// The chance and title panels start fading in after 0.5 s; with the further 3.5 s wait, at
		// least 4 s pass before any result is shown.
		yield return new WaitForSeconds(0.5f);
		StartCoroutine(FadeInPanel(_chanceHolder, 1.0f));
		StartCoroutine(FadeInPanel(_titlePanel, 1.0f));
		yield return new WaitForSeconds(3.5f);
		
		while (!resultReceived && Time.time > time + MinDuration)
		{
			yield return null;
		}
		
		StartCoroutine(FadeOutPanel(_titlePanel, 0.5f));
		StartCoroutine(FadeOutPanel(_chanceHolder, 0.5f));
		
		_3dSceneReferences.camera.StartCrafting(succeeded);
		
		if (succeeded) {
			// With the default ShowUIDelay of 2 s, the success panel starts fading at least 6 s
			// into the sequence, and the title and buttons follow at 0.5 s steps.
			yield return new WaitForSeconds(ShowUIDelay);
			StartCoroutine(FadeInPanel(_successHolder, 1.0f));			
			yield return new WaitForSeconds(0.5f);
			StartCoroutine(FadeInPanel(_titlePanel, 1.0f));
			yield return new WaitForSeconds(0.5f);
			StartCoroutine(FadeInPanel(_successButtonHolder, 1.0f));
			levelAfter = CraftingService.GetBlackSmithLevel();
			if (levelAfter == levelBefore)
			{
				// level did not change. Just start animation of xp.
				_blacksmithXpAnimWidget.PlayXpAnim(XpDiff, levelAfter);
			}
			else
			{
				// On a level change, this waits frame by frame until the mediator holds level-up
				// data, plays that animation, and then resets the data so the next craft waits for
				// fresh data.
				CreateItemScreenMediator med = _mediator as CreateItemScreenMediator;
				while (!med.LevelUpData.HasData)
				{
					yield return null;
				}
				// level has changed, play level up anim:
				_blacksmithXpAnimWidget.PlayLevelUpAnim(XpDiff, med.LevelUpData.OldLevel, med.LevelUpData.NewLevel, med.LevelUpData.NextItemSetIdList);
				med.LevelUpData.Reset();
			}
		} else {
			yield return new WaitForSeconds(ShowUIDelay + 1.0f);
			StartCoroutine(FadeInPanel(_failHolder, 1.0f));
			yield return new WaitForSeconds(0.5f);
			StartCoroutine(FadeInPanel(_titlePanel, 1.0f));
			yield return new WaitForSeconds(0.5f);
			StartCoroutine(FadeInPanel(_backToCraftHolder, 1.0f));
		}
	} 
	
	#region IUIManaged Interface
	
	public void InitUIFromCache( params object[] args ) 
	{
		// Arguments are unboxed by position: item id, item level, stone level, chance to craft,
		// then the ItemInfo. A missing or wrongly typed argument throws here.
		_itemId = (int)args[0];
		_itemLevel = (int)args[1];
		_stoneLevel = (int)args[2];
		_chanceToCraft = (int)args[3];
		_item = (ItemInfo)args[4];
		
		GameObject scene3dPrefab = ClientSingleton.Instance.AssetBundleManager.LoadAsset("craftingScene/Blacksmith_Anvil", typeof(UIAtlas)) as GameObject;
		_3dScene = Utilities.InstantiatePrefab(scene3dPrefab, null, true);
		_3dScene.transform.position = new Vector3(7,0,0);
		_3dSceneReferences = _3dScene.GetComponent<RefCreateItemHolder>();
		
		// The item prefab is created under this screen at local z 2000 and set to its crafting
		// state. Its mesh, _TexMap texture and crafting transform are then copied onto the anvil
		// scene's item object.
		GameObject loadedPrefab = ClientSingleton.Instance.AssetBundleManager.LoadAsset(ClientSingleton.Instance.CraftingManifestManager.GetAssetPathForItemId(_itemId), typeof(UIAtlas)) as GameObject;
		_loadedMesh = Utilities.InstantiatePrefab(loadedPrefab, this.gameObject, true).gameObject;
		_loadedMesh.transform.localPosition = new Vector3(0,0,2000);
		ItemPlacementHelper placementHelper = _loadedMesh.GetComponent<ItemPlacementHelper>();
		_loadedMesh.GetComponent<ItemPlacementHelper>().SetAndApplyState(ItemPlacementHelper.State.crafting);
		_3dSceneReferences.item.GetComponent<MeshFilter>().sharedMesh = _loadedMesh.GetComponent<ItemPlacementHelper>().itemHolder.GetComponent<MeshFilter>().mesh;
		_3dSceneReferences.item.renderer.materials[0].SetTexture("_TexMap", _loadedMesh.GetComponent<ItemPlacementHelper>().itemHolder.renderer.sharedMaterial.GetTexture("_TexMap"));
		_3dSceneReferences.item.transform.localPosition = placementHelper.craftingTransform.localPosition;
		_3dSceneReferences.item.transform.localRotation = placementHelper.craftingTransform.localRotation;
		_3dSceneReferences.item.transform.localScale = placementHelper.craftingTransform.localScale;
		_3dSceneReferences.itemHolder.Item = _3dSceneReferences.item;
		_3dSceneReferences.itemHolder.ItemHelper = placementHelper;
		
		// ReturnUIToCache removes these handlers again, so each Init and Return pair leaves the
		// listeners as they were.
		_returnToCrafting1.onClick += ReturnToCrafting;
		_returnToCrafting2.onClick += ReturnToCrafting;
		_viewItem.onClick += ViewItem;
		
		// Every panel starts transparent, so the coroutine's fades decide when each one appears
		// and when the buttons start responding.
		_successHolder.alpha = 0.0f;
		_failHolder.alpha = 0.0f;
		_backToCraftHolder.alpha = 0.0f;
		_chanceHolder.alpha = 0.0f;
		_successButtonHolder.alpha = 0.0f;
		_titlePanel.alpha = 0.0f;
		
		// Item id 7 gives the key crafting_item_name_0007.
		_itemName.text = L10NUtils.Localize(string.Format("crafting_item_name_{0:D4}", _itemId)).ToUpperDigit();
		
		_chanceLabel.text = _chanceToCraft.ToString() + "%";
		foreach (UILabel lbl in _chanceHolder.GetComponentsInChildren<UILabel>(true))
		{
			// Exactly 100 percent gets one fixed color; any lower chance gets the other.
			if (_chanceToCraft == 100)
			{
				lbl.color = new Color32(135, 215, 0, 255);
			}
			else
			{
				lbl.color = new Color32(255, 174, 0, 255);
			}
		}
		
		_itemLevelLabel.text = string.Format(L10NUtils.Localize("level_difficulty_qty"), _itemLevel);
	}
	
	void ReturnToCrafting(GameObject btn)
	{
		// Clicks are ignored until the fail or success panel has fully faded in, so the sequence
		// cannot be left mid-animation. After that, this screen is replaced by the crafting screen
		// on the blacksmith tab.
		if (_failHolder.alpha >= 1.0f || _successHolder.alpha >= 1.0f)
		{
			ClientSingleton.Instance.UIStateManager.HideUI(this.gameObject);
			ControllerData criptData = new ControllerData();
			criptData.TypeOfUI = UITypes.EXCLUSIVE_PANEL;
			criptData.CloseOnBgClick = false;
			criptData.AutoAckNotifications = false;
			criptData.IgnoreBackButton = false;
			criptData.Animated = false;
			GameObject returnobj = ClientSingleton.Instance.UIStateManager.InstantiateUI("CraftingScreen", criptData, CraftingScreen.Tab.BLACKSMITH);
			ClientSingleton.Instance.UIStateManager.ShowUI(returnobj);
		}
	}
	
	void ViewItem(GameObject btn)
	{
		// Works only after success; it opens the crafting screen on the items tab with the crafted
		// item.
		if (_successHolder.alpha >= 1.0f)
		{
			ClientSingleton.Instance.UIStateManager.HideUI(this.gameObject);
			ControllerData cData = new ControllerData();
			cData.TypeOfUI = UITypes.EXCLUSIVE_PANEL;
			cData.CloseOnBgClick = false;
			cData.AutoAckNotifications = false;
			cData.IgnoreBackButton = false;
			cData.Animated = false;
			GameObject returnobj = ClientSingleton.Instance.UIStateManager.InstantiateUI("CraftingScreen", cData, CraftingScreen.Tab.ITEMS, _item);
			ClientSingleton.Instance.UIStateManager.ShowUI(returnobj);
		}
	}
	
	public void ShowUI(OnAnimationCompleted callback) 
	{
		StartCoroutine(StartCrafting());
	}
	
	public void HideUI(OnAnimationCompleted callback) 
	{
		
	}
	
	public void ReturnUIToCache() 
	{
		// Destroys the anvil scene and the item prefab created in InitUIFromCache.
		NGUITools.DestroyImmediate(_3dScene);
		NGUITools.DestroyImmediate(_loadedMesh.gameObject);
		_returnToCrafting1.onClick -= ReturnToCrafting;
		_returnToCrafting2.onClick -= ReturnToCrafting;
		_viewItem.onClick -= ViewItem;
	}
	
	#endregion
}
