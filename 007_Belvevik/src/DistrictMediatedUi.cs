#region
using System;
using System.Collections;
using System.Collections.Generic;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Services.Tutorial;
using Belvevik.Kotr.Services.ClientConfig;
using Belvevik.Kotr.View.Settlement.Mediators;
using Belvevik.Kotr.View.Settlement.UI.API;
using Belvevik.Lumberjack;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.DigitPackedTexture;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client;
using UnityEngine;
#endregion

/// <summary>
/// Base for a district's settlement overlay: it loads the district menu, builds one overlay button
/// plus touch colliders per building, and opens the upgrade popup when one is tapped.
/// </summary>
public abstract class DistrictMediatedUi : MediatedUi 
{
	public delegate void OnDistrictMenuDisplayed(string DistrictId);
	public delegate void OnDistrictMenuDismissed();
	
	public delegate void FullScreenMenuDisplayed();
	public delegate void FullScreenMenuDismissed();
	
	private OnDistrictMenuDisplayed _menuDisplayedCallback;
	private OnDistrictMenuDismissed _menuDismissedCallback;	
	
	public string       _DistrictId;
	public string       _DistrictIcon;	
	public List<BuildingOverlayButton> _buildingButtons = new List<BuildingOverlayButton>();
	public string       _buttonPrefab = "BuildingOverlayButton";
	public string       _buildingCardPrefab = "BuildingCardFull";	
	public FullScreenMenuDisplayed _fullScreenMenuDisplayedHandler;
	public FullScreenMenuDismissed _fullScreenMenuDismissedHandler;
	protected float halfSettlementWidth;
	protected float halfSettlementHeight;	
	private List<DistrictMediator.BuildingStatus> _buildings;
	private UIPanel _overlayIconsHolder;
 	private UnityEngine.Object _activeCard;
    private DistrictMediator.BuildingStatus _activeStatus;	
	protected bool _overlayActive = false;
	private GameObject _visualsHolder;
	
    public Camera       _settlementCamera;
	public Camera       _uiCamera;		

	
	private bool      _tutorialActive;
	protected IUIStateManager _stateManager;

	private GameObject _districtPanelObject;
	/// <summary>
	/// This is the actual GameObject that has the content of the District Menu.
	/// You are required to Override this to return the object.
	/// The actual object, can not be set here.
	/// </summary>
	/// <returns>An IDistrictMenu instance.</returns>
	public abstract IDistrictMenu GetMenu();
	
	/// <summary>
	/// This is the Menu that pops up on the screen.
	/// </summary>
	/// <returns>The returned ID is how it is retrieved from the stack.</returns>
	public abstract string GetDistrictPanelId();

	protected abstract string GetMenuId();
	protected abstract void MenuLoaded(GameObject menuObject);
	
 	public bool DistrictActive
 	{
 		get;
 		set;
 	}
 	
 	public DigitAtlasGroup NewSettlementAtlases {
 		get;
 		protected set;
 	}
 	
 	public bool IsDistrictActivated() {
		return _overlayActive;
	}

 	
  #region Building operations
	/// <summary>
	/// Despite the parameter names, the values are stored as half extents; icon positions are later
	/// computed as half minus config offset.
	/// </summary>
	public void SetSettlementBounds(float width, float height) {
		halfSettlementWidth = width;
		halfSettlementHeight = height; 		
 	}
 	
  	public void SetOverlayHolder(UIPanel overlayHolder) {
 		_overlayIconsHolder = overlayHolder;
 	}
 	
 #region MonoBehavior
 	/// <summary>
 	/// Order matters: the menu prefab must be instantiated and passed to MenuLoaded before
 	/// GetMenu() is called, since GetMenu returns what the subclass captured there.
 	/// </summary>
 	protected void Start() {
 		GameObject obj = GameObject.FindWithTag("BackgroundTouch");
		GameObject menuObj = Utilities.InstantiatePrefab(GetMenuId());
		menuObj.transform.parent = transform;
		menuObj.transform.localPosition = Vector3.zero;
		menuObj.transform.localScale = Vector3.one;

		MenuLoaded(menuObj);
		
		GetMenu().SetMenuPressedHandler(HandleMenuClick);
		GetMenu().SetMenuDismissedHandler(HandleMenuDismissed);
		
		_stateManager = ClientSingleton.Instance.UIStateManager;
		
		DistrictConfig districtConfig = UiModel.GetDistrictByName (_DistrictId);
		Utilities.Assert(districtConfig != null);
		UpgradeConfig nextUpgradeConfig = null;
		// A missing flag-building upgrade is only logged here; the assert below and the
		// AssetsToShow[0] access will then still fail on null.
		try {
		nextUpgradeConfig = UiModel.ClientConfig.Upgrades[districtConfig.FlagBuilding];
		} catch(System.Collections.Generic.KeyNotFoundException nfe) {
			Logger.LogUi( LogLevel.WARN, string.Format("DistrictMediatedUi: Cannot find upgradeConf in client config for district flag building {0}", districtConfig.FlagBuilding) );
		}

		Utilities.Assert(nextUpgradeConfig != null);

		AssetConfig animatedBuilding = nextUpgradeConfig.AssetsToShow[0];	
		NewSettlementAtlases = ClientSingleton.Instance.SettlementBuildingsManager.NewSettlementAtlases;
		
		List<DistrictMediator.BuildingStatus> buildings = ((DistrictMediator)_mediator).GetBuildingInfo();
		// Set before the buttons are built so UpdateCards and RefreshOverlays, which return early
		// while this is false, work from the first enable on.
		_overlayActive = true;
 		
 		foreach (DistrictMediator.BuildingStatus building in buildings)
		{ 			
			UpgradeConfig upgradeConfig = null; 
			
				upgradeConfig = UiModel.ClientConfig.Upgrades[DistrictService.GetRootLevelId(building.ID)];
			
			Utilities.Assert(upgradeConfig != null);
			// Config positions are measured from the settlement's top-left; with a half width of
			// 1024 and IconPositionX 300 the button lands at x = -724, centred origin, and Y is
			// flipped the same way.
			float buildingRelativePositionX = (halfSettlementWidth - upgradeConfig.IconPositionX);
			float buildingRelativePositionY = (halfSettlementHeight - upgradeConfig.IconPositionY);
			building.position = new Vector3(-buildingRelativePositionX, buildingRelativePositionY, 300);
			
			CreateNewOverlayButton(building, upgradeConfig.ForceUpgradeIcon);
 		}
 	}

	/// <summary>
	/// Reconciles buttons with the mediator's current buildings: existing IDs are refreshed, new
	/// IDs get buttons, and buttons whose IDs vanished are hidden and dropped.
	/// </summary>
	public void UpdateCards()
 	{
		if (!_overlayActive) return;
 		
 		List<DistrictMediator.BuildingStatus> buildings = ((DistrictMediator)_mediator).GetBuildingInfo();
		
		// clean up previous overlays just in case something is showing currently
 		foreach(BuildingOverlayButton button in _buildingButtons) 
		{
			button.ResetTimer();
 			button._plotOverlay = null;

			// Coroutines cannot start on an inactive object, so the overlay lookup is skipped
			// while the district is hidden; OnEnable calls back into this method.
			if (this.gameObject.activeInHierarchy)
			{
				StartCoroutine(FindAndAssignOverlayAssets(button, button._status.ID));
			}
 		}
 		
		bool buildingIDExists;
		List<BuildingOverlayButton> removeList = new List<BuildingOverlayButton>(_buildingButtons.Count);
		// Starts as every button; each one matched to a current building is taken out, so what is
		// left is stale.
		removeList.AddRange(_buildingButtons);

 		foreach (DistrictMediator.BuildingStatus building in buildings) 
		{
			UpgradeConfig upgradeConfig = UiModel.ClientConfig.Upgrades[DistrictService.GetRootLevelId(building.ID)];
			buildingIDExists = false;

 			// The loop does not break, so duplicate IDs among buttons would all be refreshed and
 			// kept.
 			foreach(BuildingOverlayButton button in _buildingButtons) 
			{
				if (button._status.ID == building.ID) {
					button.SetContents(building, upgradeConfig.ForceUpgradeIcon, DistrictService, SettlementService);
					buildingIDExists = true;
					if (this.gameObject.activeInHierarchy)
					{
						StartCoroutine(FindAndAssignOverlayAssets(button, button._status.ID));
					}
					removeList.Remove(button);
 				}
			}
			
			if (!buildingIDExists) {
				float buildingRelativePositionX = (halfSettlementWidth - upgradeConfig.IconPositionX);
				float buildingRelativePositionY = (halfSettlementHeight - upgradeConfig.IconPositionY);
				building.position = new Vector3(-buildingRelativePositionX, buildingRelativePositionY, 300);
				CreateNewOverlayButton(building, upgradeConfig.ForceUpgradeIcon);
			}
 		}
		// Re-points the open card's status at the refreshed button's status object so it does not
		// keep a stale snapshot.
		if (_activeStatus != null && _activeCard != null) {
			string id = _activeStatus.ID;
			foreach(BuildingOverlayButton button in _buildingButtons) 
			{
				if (button._status.ID == id) {
					_activeStatus = button._status;
				}
			}
		}
		
		foreach(BuildingOverlayButton btn in removeList) 
		{
			btn.GetComponent<TweenGroup>().Play(false);
 			// Unhooked before hiding so a fading-out button cannot still open a popup.
 			UIEventListener.Get(btn._button.gameObject).onClick -= OnClickBuildingButton;
			btn.Hide();
 			_buildingButtons.Remove(btn);
 		}
 			
		removeList.Clear();
 	}
   #endregion
	
	#endregion

	#region Button Handlers
	protected void OnFullScreenMenuShowComplete()
	{
		if(_fullScreenMenuDisplayedHandler != null)
		{
			_fullScreenMenuDisplayedHandler();
		}
	}
	
	protected void OnFullScreenMenuHideComplete()
	{
		if(_fullScreenMenuDismissedHandler != null)
		{
			_fullScreenMenuDismissedHandler();
		}
	}
	
	#endregion	

	
	#region Death
	private void BuildingCardFullClosed(GameObject buildingCardFull)
	{
		_activeCard = null;
 		_activeStatus = null;
	}
	
 	/// <summary>
	/// Callback used to display BuildingScreen popup and UI.
	/// </summary>
	public void OnClickBuildingButton(GameObject obj) {
 		var btn = obj.GetComponent<BuildingMeshContext>()._button;
 
		// Guards against a collider forwarding a click from another district's building; such
		// clicks are logged and ignored.
		if (!_DistrictId.Equals(btn._status.districtID)) {
			Logger.LogUi(LogLevel.WARN, String.Format("District Mismatch: this._DistrictId='{0}' btn._status.districtID='{1}'", _DistrictId, btn._status.districtID));
			return;
		}
 		var data = new ControllerData();
 		data.TypeOfUI = UITypes.POPUP;
 		
		data.Animated = true;

		var popup = _stateManager.InstantiateUI("PopupWindow",data, "BuildingScreen", btn._status.ID, _DistrictId, new BuildingScreen.HandleBuildButtonClicked(OnUpgrade));
		_stateManager.ShowUI(popup);
	}

	/// <summary>
	/// The upgrade is sent only when a builder is free (queue count below builder count); the queue
	/// window opens either way, showing it at most once.
	/// </summary>
	private void OnUpgrade(string buildingID, string districtID) 
	{
		if(SettlementService.GetQueueData().NumBuilders != SettlementService.GetQueueData().BuilderQueue.Count)
		{
			((DistrictMediator)_mediator).SendUpgradeEvent(districtID, buildingID);
		}
		
		if( !_stateManager.IsShowing("QueueWindow") )
		{
 			GameObject queuePopUp = _stateManager.InstantiateUI("QueueWindow");
 			_stateManager.ShowUI(queuePopUp);
		}

 	}
	#endregion

	#region Private
	/// <summary>
	/// Builds the overlay button, a plot holder with plot assets, mesh colliders matching each
	/// visible mesh, and touch objects for upgrade assets, all forwarding input to the settlement
	/// camera.
	/// </summary>
	private void CreateNewOverlayButton(DistrictMediator.BuildingStatus building, bool forceUpgradeIcon)
	{
		// create new button and place correctly on overlay
 		var button = ((GameObject) UnityEngine.Object.Instantiate(Resources.Load(_buttonPrefab)))
 						    .GetComponent<BuildingOverlayButton>();
 		button.transform.parent = _overlayIconsHolder.gameObject.transform;
 		button.transform.localPosition = building.position;
 		button.transform.localScale = new Vector3(1f, 1f, 1f);
 		button.GetComponent<TweenGroup>().Play(true);
		
		GameObject plotHolder = new GameObject("holder " + building.ID);
		string id = DistrictService.GetRootLevelId(building.ID);
		UpgradeConfig upgradeConfig = UiModel.ClientConfig.Upgrades[id];

		button._plotOverlay = null;
		foreach (AssetConfig plotConfig in upgradeConfig.PlotAssets)
		{
			// don't set the building asset as a plot asset, all plot assets are shown
			ClientSingleton.Instance.SettlementBuildingsManager.AddAssetToHolder(plotConfig, plotHolder, true, false, false);
		}
		
		// create collider that properly matches exact button position and collider
		List<GameObject> bCollider = new List<GameObject>();
		foreach(Transform child in plotHolder.transform)
		{
			if(child.gameObject.GetComponent<MeshFilter>() != null)
			{
				GameObject collider = new GameObject("Collider");
				MeshCollider meshCollider = collider.AddComponent<MeshCollider>();
				meshCollider.sharedMesh = child.gameObject.GetComponent<MeshFilter>().mesh;

				UIForwardEvents forwardEvents = collider.AddComponent<UIForwardEvents>();
				forwardEvents.onHover = true;
				forwardEvents.onPress = true;
				forwardEvents.onClick = true;
				forwardEvents.onDoubleClick = true;
				forwardEvents.onSelect = true;
				forwardEvents.onDrag = true;
				forwardEvents.onDrop = true;
				forwardEvents.onInput = true;
				forwardEvents.onSubmit = true;
				forwardEvents.onScroll = true;
				forwardEvents.target = _settlementCamera.gameObject;

				BuildingMeshContext bContext = collider.AddComponent<BuildingMeshContext>();
				bContext._button = button;
				// Removing before adding keeps one handler even if the listener already had it.
				UIEventListener.Get(collider).onClick -= OnClickBuildingButton;
				UIEventListener.Get(collider).onClick += OnClickBuildingButton;
				collider.transform.parent = plotHolder.transform;
				collider.transform.localPosition = new Vector3(child.localPosition.x, child.localPosition.y, -20);
				collider.layer = LayerMask.NameToLayer("Settlement");
				bCollider.Add(collider);
			}
		}
		
		foreach (AssetConfig assetConfig in upgradeConfig.AssetsToShow)
		{		
			GameObject overlay = null;
			MeshFilter meshFilter = null;
			Vector3 localScale = Vector3.one;
			
			// A root-level building without a forced upgrade icon shows the shared empty-plot
			// mesh, and only when it has no plot assets; otherwise nothing is drawn and the loop
			// continues.
			if (id == building.ID && !forceUpgradeIcon) {
				if (upgradeConfig.PlotAssets.Count == 0) {
					// create empty plot
					GameObject emptyPlot = (GameObject)GameObject.Instantiate(Resources.Load("EmptyPlot"));
					emptyPlot.layer = LayerMask.NameToLayer("District");
					overlay = emptyPlot;

					// the empty plot mesh is static that is made to look like a building from a distance
					// the mesh is reused here to create the overlay plot
					Mesh mesh = emptyPlot.GetComponent<MeshFilter>().mesh;
					meshFilter = overlay.GetComponent<MeshFilter>();
					meshFilter.mesh = mesh;
					// because the empty plot is static mesh that must be used for multiple button sizes
					// use the texture width and height for the scale
					localScale = new Vector3(meshFilter.renderer.material.mainTexture.width, meshFilter.renderer.material.mainTexture.height, 1);
					
					// set the plot overlay to the plot asset, due to the upgrade asset size and plot asset size are inconsistent
					button._plotOverlay = plotHolder;
				}
			} else {
				overlay = new GameObject();
				string assetPath = string.Format("meshes/{0}", assetConfig.MeshName);
				// The mesh is instantiated so rewriting its UVs below does not alter the shared
				// asset.
				Mesh mesh = (Mesh)GameObject.Instantiate(ClientSingleton.Instance.AssetBundleManager.LoadAsset(assetPath, typeof(Mesh)));
				Vector2[] uvs = mesh.uv;
				DigitPackedAtlas atlas;
				if (assetConfig.Clips.Length == 0)
				{
					atlas = NewSettlementAtlases.GetAtlasWith(assetConfig.AssetName);
					DigitPackedAtlasImage dpai = atlas.ImageMap[assetConfig.AssetName];
					// Maps 0..1 mesh UVs into the packed atlas sub-rect: u' = u * Width +
					// UVOffset.x, for example 0.5 * 0.25 + 0.5 = 0.625.
					for (int i = 0; i < uvs.Length; i++ )
					{
						uvs[i].x *= dpai.Width;
						uvs[i].y *= dpai.Height;
						uvs[i] += dpai.UVOffset;
					}
				} else {	// it's an animated asset, we want to keep the uv's unchanged.
					atlas = NewSettlementAtlases.GetAtlasWith(assetConfig.Clips[0].Frames[0]);
				}
				mesh.uv = uvs;
				meshFilter = overlay.AddComponent<MeshFilter>();
				meshFilter.mesh = mesh;
				
				if (assetConfig.ShowInPopup) {
					button._meshFilter.Add(assetConfig.LayerName);
				}
			}
			
			if (overlay == null || meshFilter == null) continue; //no visuals

			overlay.transform.parent = plotHolder.transform;
			overlay.transform.localScale = localScale;
			overlay.transform.localPosition = new Vector3((halfSettlementWidth - assetConfig.TopLeftX) * -1,
												  halfSettlementHeight - assetConfig.TopLeftY - assetConfig.Height,
												  0);
			if (id == building.ID && !forceUpgradeIcon) {
				overlay.transform.localPosition = new Vector3((halfSettlementWidth - upgradeConfig.IconPositionX) * -1,
													  halfSettlementHeight - upgradeConfig.IconPositionY, -0.05f);
			}

			GameObject touch = new GameObject();
			touch.layer = LayerMask.NameToLayer("Settlement");
			touch.name = "Building touch";

			MeshCollider meshCollider = touch.AddComponent<MeshCollider>();
			meshCollider.sharedMesh = meshFilter.mesh;

			// Touch areas exist for every asset but only those shown in the popup take input.
			touch.SetActive(assetConfig.ShowInPopup);

			UIForwardEvents forwardEvents = meshCollider.gameObject.AddComponent<UIForwardEvents>();
			forwardEvents.onHover = true;
			forwardEvents.onPress = true;
			forwardEvents.onClick = true;
			forwardEvents.onDoubleClick = true;
			forwardEvents.onSelect = true;
			forwardEvents.onDrag = true;
			forwardEvents.onDrop = true;
			forwardEvents.onInput = true;
			forwardEvents.onSubmit = true;
			forwardEvents.onScroll = true;
			forwardEvents.target = _settlementCamera.gameObject;

			BuildingMeshContext bContext = touch.AddComponent<BuildingMeshContext>();
			bContext._button = button;
			UIEventListener.Get(touch).onClick -= OnClickBuildingButton;
			UIEventListener.Get(touch).onClick += OnClickBuildingButton;
			
			// Only the root-level empty plot keeps texture-sized scale; other touch objects use
			// unit scale.
			if (!(id == building.ID)) {
				localScale = Vector3.one;
			}
			touch.transform.parent = plotHolder.transform;
			touch.transform.localScale = localScale;
			touch.transform.localPosition = new Vector3((halfSettlementWidth - assetConfig.TopLeftX) * -1,
														halfSettlementHeight - assetConfig.TopLeftY - assetConfig.Height,
														0);
			if (id == building.ID && !forceUpgradeIcon) {
				touch.transform.localPosition = new Vector3((halfSettlementWidth - upgradeConfig.IconPositionX) * -1,
													  halfSettlementHeight - upgradeConfig.IconPositionY, -0.05f);
			}			
		} // end of mesh operations

		plotHolder.transform.parent = _overlayIconsHolder.gameObject.transform;
 		plotHolder.transform.localScale = new Vector3(1f, 1f, 1f);
		// A fixed depth within the overlay holder.
		plotHolder.transform.localPosition = new Vector3(0, 0, 438);
		
		if (_visualsHolder == null) {
			_visualsHolder = GameObject.Find("Visuals Holder");
		}		
		
		if (this.gameObject.activeInHierarchy)
		{
			StartCoroutine(FindAndAssignOverlayAssets(button, id));
		}			
		
		button._touchObject = plotHolder;
		
		button.SetContents(building, forceUpgradeIcon, DistrictService, SettlementService);
 		UIEventListener.Get(button._button.gameObject).onClick -= OnClickBuildingButton;
		UIEventListener.Get(button._button.gameObject).onClick += OnClickBuildingButton;
		_buildingButtons.Add(button);
 	}
	
	/// <summary>
	/// Polls every 3 seconds until a visual named by the building ID, or else its root-level ID,
	/// appears; it stops when found, when no holder exists, or when the ID is empty.
	/// </summary>
	private IEnumerator FindAndAssignOverlayAssets(BuildingOverlayButton buildingButton, string id)
 	{
		if (_visualsHolder == null) {
			_visualsHolder = GameObject.Find("Visuals Holder");
		}

		while (buildingButton._plotOverlay == null && _visualsHolder != null && !string.IsNullOrEmpty(id))
 		{
			Transform go = _visualsHolder.transform.Find(id);

			if (go != null)
			{
				buildingButton._plotOverlay = go.gameObject;
			}

			if (buildingButton._plotOverlay == null)
			{
				go = _visualsHolder.transform.Find(DistrictService.GetRootLevelId(id));

				if (go != null)
				{
					buildingButton._plotOverlay = go.gameObject;
				}
			}

			yield return new WaitForSeconds(3f);
		}
	}
	
	#endregion

 	#region Interface Implementation
 	
	/// <summary>
	/// This method is called when the state manager shows a district.
	/// </summary>
	public void OnDistrictShow()
	{
	}
	
 	/// <summary>
 	/// Closes the building card from the state manager stack after a request, but only if a card is
 	/// open.
 	/// </summary>
 	public void OnNetworkRequestComplete(string districtID, string upgradeID) {
		if (_activeCard) {
			GameObject obj = _stateManager.GetFromStack(_buildingCardPrefab);
			if (obj != null) {
				_stateManager.HideUI(obj);
			}
		}
	}
	
	/// <summary>
	/// This method is called when the State Manager Hides a District.
	/// </summary>
	public void OnDistrictHide()
	{
	}
	
 	public void RefreshOverlays() {
 		if (!_overlayActive) return;

 		OnDistrictHide();
 		OnDistrictShow();
 	}
	#endregion


	/// <summary>
	/// Removing first makes adding the same listener twice a no-op.
	/// </summary>
	public void AddMenuDisplayedListener(OnDistrictMenuDisplayed listener)
	{
		_menuDisplayedCallback -= listener;
		_menuDisplayedCallback += listener;
	}
	
	public void AddMenuDismissedListener(OnDistrictMenuDismissed listener)
	{
		_menuDismissedCallback -= listener;
		_menuDismissedCallback += listener;
	}
	
	/// <summary>
	/// This method is called when the first Digit District Button is clicked.
	/// Because in the current design of the Menu, hovering away from the menu will
	/// display the menu normally, this defines the funcionality in the case
	/// that the menu is displayed on click.
	/// 
	/// When overriden this method should show the district menu, disable panning, and hide
	/// all other menus.
	/// </summary>
	protected virtual void HandleMenuClick()
	{
		
	}
	
	/// <summary>
	/// When this method is called, it should hide the menu, re-enable panning, and clear
	/// any other districts that might be selected.
	/// </summary>
	protected virtual void HandleMenuDismissed()
	{
		
	}
	
	/// <summary>
	/// Unlike the HandleMenuClick and HandleMenuDismissed, this method is usually called
	/// from a parent object. It shows the menu when called (if this is the district that was affected).
	/// </summary>
	public virtual void SetMenuShown( bool status )
	{
		GetMenu().SetShown(status);
		DisablePan (status);
		
		// The null checks make repeated calls with the same status idempotent; the panel is
		// created once and cleared on hide.
		if (status && _districtPanelObject == null) {
			_districtPanelObject = _stateManager.InstantiateUI(GetDistrictPanelId(), _DistrictId);
			_stateManager.ShowUI(_districtPanelObject);
			DistrictActive = true;
		}
		else if (!status && _districtPanelObject != null) {
			_stateManager.HideUI(_districtPanelObject);
			_districtPanelObject = null;
			DistrictActive = false;
		}
	}
	
	/// <summary>
	/// Disables/Enables Panning. Called whenever a menu is displayed or hidden.
	/// </summary>
	/// <param name="disable">Indicates that panning should be disabled.</param>
	protected void DisablePan( bool disable )
	{
	}
	
	/// <summary>
	/// Refreshes the overlays and updates the cards whenever enabled.
	/// </summary>
 	private void OnEnable() {
 		RefreshOverlays();

		// Update the cards.
		UpdateCards();
 	}
}
