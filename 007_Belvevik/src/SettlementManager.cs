/*
 * Builds and maintains the settlement scene's visuals: upgrade artwork, progress bars and
 * scaffolding for pending upgrades, and fading of the district radial menus. Start wires the
 * static event handlers and starts repeating timers for the session keep-alive and for progress
 * refresh, then passes the mediator's ordered upgrade list to CheckUpgrades. CheckUpgrades throws
 * away the artwork holder and rebuilds it, adding or removing progress bars for each upgrade and
 * merging show and hide lists before spawning the artwork. _upgradeProgress, keyed by upgrade ID,
 * is the state shared between those bar updates, UpdateProgress and PurgeInProgress. OnDestroy
 * removes the handlers Start added to the four static events.
 */
using System;
using System.Collections.Generic;
using Belvevik.Lumberjack;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Services.ClientConfig;
using Belvevik.Kotr.Services.Tutorial;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Settlement.UI;
using Belvevik.Kotr.View.Settlement.Mediators;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.Animations;
using Belvevik.Shared.Utility.DigitPackedTexture;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client.Events;
using UnityEngine;

public class SettlementManager : MediatedUi {
	#region members

	/// <summary>
	/// Both cameras are only handed to CraftingMenu.SetupMenu when a crafting marker is spawned
	/// over a building.
	/// </summary>
	[SerializeField]
	private Camera _settlementCamera;
	[SerializeField]
	private Camera _uiCamera;
	/// <summary>
	/// Parent of all upgrade artwork, one child per upgrade name. CheckUpgrades destroys it and
	/// sets it to null, and it is recreated when first needed.
	/// </summary>
	public GameObject _visualsHolder;
	/// <summary>
	/// Parent of the scaffolding for pending upgrades, created the first time a pending upgrade
	/// gets a bar.
	/// </summary>
	public GameObject _scaffoldingHolder;
	public UIPanel OverlayIconsHolder;
	public Shader _unlitTransparentShader;
	public Shader _grayscaleShader;
	public List<DistrictMediatedUi> _districts;
	public UIPanel _districtsHolder;

	/// <summary>
	/// One holder per pending upgrade that has scaffold assets, named "Scaffolding(&lt;upgrade
	/// ID&gt;)"; that name is how a holder is found again for removal.
	/// </summary>
	private List<GameObject> _scaffolds = new List<GameObject>();
	/// <summary>
	/// Half extents used to turn config icon positions into local positions as (IconPositionX -
	/// halfWidth, halfHeight - IconPositionY); e.g. icon (1000, 500) lands at (-1048, 1036), so
	/// config Y grows downward while local Y grows upward.
	/// </summary>
	public float halfSettlementWidth = 2048.0f;
	public float halfSettlementHeight = 1536.0f;

	/// <summary>
	/// Maps a pending upgrade ID to its progress bar and district; an entry exists only while that
	/// bar does. It stays null until Start creates it, and both the progress timer and the bar
	/// routine check for that.
	/// </summary>
	private Dictionary<string, BuildingProgressGroup> _upgradeProgress;
	/// <summary>
	/// Flags forwarded to the mediator by the Testing methods, which set at most one of them.
	/// </summary>
	private bool _mid;
	private bool _high;
	
	/// <summary>
	/// Artwork children carrying a SpriteAnimPlayer, refilled by CheckUpgrades and cleared whenever
	/// the artwork holder is destroyed.
	/// </summary>
	private List<GameObject> _animatedBuildings = new List<GameObject>();
	/// <summary>
	/// Depth given to progress bars; artwork holders use -20 and scaffolding holders use -21.
	/// </summary>
	private readonly float ProgressBarZ = 400.0f;
	
	private TutorialManager _tutorialManager;

	private ErrorReporter _errorReporter;
	/// <summary>
	/// Grows for the life of the component, so each new error redisplays every earlier one too.
	/// </summary>
	private List<string> _errorMessages = new List<string>();
	
	private IUIStateManager _stateManager;
	
	/// <summary>
	/// Set by ShowDistrictRadial and read through IsDistrictOpen.
	/// </summary>
	private bool _districtOpen;

	public List<string> UpgradeNotifications { get; protected set; }

	public DigitAtlasGroup NewSettlementAtlases { get; protected set; }

	#endregion

	#region methods

	public bool IsDistrictOpen() {
		return _districtOpen;
	}

	/// <summary>
	/// Rebuilds the reporter text from the whole list, each message preceded by a newline, and
	/// makes the reporter visible. It needs _errorReporter, which Start looks up before its first
	/// CheckUpgrades call.
	/// </summary>
	private void AddNewError(string errorToAdd) {
		_errorMessages.Add(errorToAdd);
		var message = string.Empty;
		foreach(var error in _errorMessages) {
			message += "\n" + error;
		}
		_errorReporter.ErrorText = message;
		_errorReporter.gameObject.SetActive(true);
	}

	/// <summary>
	/// Handler for the application pause event: on resume (paused false) it registers the world
	/// commander bar again under "MapCommanderBar" so OnBackgroundClick can find it; pausing
	/// changes nothing.
	/// </summary>
	private void AddSceneComponents(bool paused) {
		if (!paused && _stateManager != null) {
			_stateManager.SceneComponents["MapCommanderBar"] = GameObject.FindGameObjectWithTag("WorldCommanderRow").GetComponent(typeof(HudCommandersBar));
		}
	}

	private void Start() {
		UpgradeNotifications = new List<string>();
		
		// Must be set before the AddSceneComponents call below, which does nothing while it is
		// null.
		_stateManager = ClientSingleton.Instance.UIStateManager;
		
		// Created before anything that casts _mediator to SettlementMediator, including the first
		// timer ticks and CheckUpgrades.
		_mediator = new SettlementMediator(this);
		// Both timers fire at once and then repeat, keep-alive every KEEP_ALIVE_SECONDS and
		// progress every 0.33 s; they find their methods by name string, so renaming a method
		// silently stops its timer.
		InvokeRepeating("KeepAliveSessionTracker",0, SettlementMediator.KEEP_ALIVE_SECONDS);
		InvokeRepeating("UpdateProgress", 0, 0.33f);

		// Removing before adding leaves at most one copy of this instance's handler on the static
		// event.
		ApplicationFlow.OnApplicationPauseEvent -= AddSceneComponents;
		ApplicationFlow.OnApplicationPauseEvent += AddSceneComponents;
		AddSceneComponents(false);
		
		SettlementControl.OnSettlementBGClicked += OnBackgroundClick;

		UIStateManagerEvents.OnNotificationSeenDelegate -= OnNotificationSeen;
		UIStateManagerEvents.OnNotificationSeenDelegate += OnNotificationSeen;
		
		// Looked up before CheckUpgrades because AddNewError writes to it; kept hidden until the
		// first error.
		_errorReporter = GameObject.FindWithTag("ErrorReporter").GetComponent(typeof(ErrorReporter)) as ErrorReporter;
		_errorReporter.enabled = true;
		_errorReporter.gameObject.SetActive(false);

		InitAtlases();
		
		// Must exist before CheckUpgrades; otherwise the bar routine returns early and no pending
		// upgrade gets a bar.
		_upgradeProgress = new Dictionary<string, BuildingProgressGroup>();
		
		// Note: On Start() get our upgrades
		CheckUpgrades(((SettlementMediator)_mediator).GetCurrentUpgradesInOrder(false, false));
		
		// Each district reports full-screen menus opening and closing back here and gets the
		// settlement bounds and the overlay panel for its icons.
		foreach (DistrictMediatedUi district in _districts) {
			district._fullScreenMenuDisplayedHandler += HandleFullScreenOpen;
			district._fullScreenMenuDismissedHandler += HandleFullScreenClose;
			district.SetSettlementBounds(halfSettlementWidth, halfSettlementHeight);
			district.SetOverlayHolder(OverlayIconsHolder);
		}
		
		// Fired after the first visuals build, so listeners see a populated settlement.
		Settlement.TriggerOnSettlementStarted();

		_tutorialManager = ClientSingleton.Instance.TutorialManager;
		_tutorialManager.RegisterSettlementManager(this);
		
		// The kingdom info is filled through the ref argument, then user ID, position and alliance
		// ID are attached to the error-reporting client.
		KingdomInfo kingdomInfo = new KingdomInfo();
		SettlementService.GetOurKingdomInfo(ref kingdomInfo);
		ClientSingleton.Instance.RavenClient.AddUserData("userid", SettlementService.GetUserId());
		ClientSingleton.Instance.RavenClient.AddUserData("position", kingdomInfo.Position.ToFancyString());
		ClientSingleton.Instance.RavenClient.AddUserData("allianceId", SettlementService.GetOurAllianceId());
		ClientSingleton.Instance.SettlementHasBeenLoaded = true;

		UserPrefs.OnPlayerPrefChangedEvent -= HandleOnPlayerPrefChangedEvent;
		UserPrefs.OnPlayerPrefChangedEvent += HandleOnPlayerPrefChangedEvent;
		
		// Scheduled by name string after the configured initial delay.
		Invoke("CheckForDeferredBundles", KotrContext.Instance.GameSettings.DeferredAssetInitialDelay);
		
		// Trigger the settlement activated event on start up, to ensure the first time we load it's triggering properly.
		Settlement.TriggerOnSettlementActivated();
	}

	/// <summary>
	/// Only the animation preference matters; a missing value counts as true, the same default
	/// CheckUpgrades uses.
	/// </summary>
	private void HandleOnPlayerPrefChangedEvent(string key) {
		if (key == "settlement_animations") {
			EnableBuildingAnimations(UserPrefs.GetBool("settlement_animations", true));
		}
	}

	/// <summary>
	/// Timer target; the null check covers ticks while no mediator is set.
	/// </summary>
	private void KeepAliveSessionTracker() {
		if(_mediator != null) {
			((SettlementMediator)_mediator).KeepAliveSessionTracker();	
		}
	}
	
	/// <summary>
	/// Runs every frame, so the two sigil managers render once per frame while this component is
	/// enabled.
	/// </summary>
	private void Update() {
		ClientSingleton.Instance.SigilManager.RenderSigils();
		ClientSingleton.Instance.SigilLargeManager.RenderSigils();
	}

	/// <summary>
	/// Unity calls this before Start on the first activation, so listeners hear the activated event
	/// here and again at the end of Start; later re-enables notify only from here.
	/// </summary>
	private void OnEnable() {
		Settlement.TriggerOnSettlementActivated();
	}

	/// <summary>
	/// Errors in the first block are only logged, so the remaining unsubscriptions, base.OnDestroy
	/// and the tutorial unregistration still run.
	/// </summary>
	protected override void OnDestroy() {
		try {
			SettlementControl.OnSettlementBGClicked -= OnBackgroundClick;
			
			ApplicationFlow.OnApplicationPauseEvent -= AddSceneComponents;
			
			if (IsInvoking("KeepAliveSessionTracker")) {
				CancelInvoke("KeepAliveSessionTracker");
			}
		}
		catch (Exception ex) {
			Logger.LogUi(LogLevel.ERROR, string.Format("Exception occurred from CancelInvoke KeepAliveSessionTracker (msg: {0})", ex.Message));
		}
		
		UserPrefs.OnPlayerPrefChangedEvent -= HandleOnPlayerPrefChangedEvent;
		base.OnDestroy();
		UIStateManagerEvents.OnNotificationSeenDelegate -= OnNotificationSeen;
		
		// The tutorial manager is null if Start never ran, and then there is nothing to
		// unregister.
		if(_tutorialManager != null) _tutorialManager.UnRegisterSettlementManager();
	}

	/// <summary>
	/// List.Remove drops only the first matching entry, and IDs not in the list are ignored.
	/// </summary>
	private void OnNotificationSeen(List<string> uuidList) {
		foreach(var id in uuidList) {
			UpgradeNotifications.Remove(id);
		}
	}

	/// <summary>
	/// Fades every district whose ID differs from except, to alpha 0 when disable is true and back
	/// to 1 otherwise. A UIPanel is added first when missing so the alpha tween has a panel to
	/// fade.
	/// </summary>
	public void EnableDisableRadials(string except, bool disable, float time = 0.25f) {
		foreach (DistrictMediatedUi district in _districts) {
			if (district._DistrictId != except) {			
				var panel = district.GetComponent<UIPanel>();
					if (!panel) {
					panel = district.gameObject.AddComponent<UIPanel>();
				}
	
				var tween = TweenAlpha.Begin(district.gameObject.gameObject, time, disable ? 0.0f : 1.0f);
				tween.method = UITweener.Method.EaseInOut;
				tween.steeperCurves = true;
			}
		}
	}

	/// <summary>
	/// Fades the whole districts panel at once instead of one district at a time.
	/// </summary>
	public void DisableAllRadials(bool hideAll, float time = 0.25f) {
		var tween = TweenAlpha.Begin(_districtsHolder.gameObject, time, hideAll ? 0.0f : 1.0f);
		tween.method = UITweener.Method.EaseInOut;
		tween.steeperCurves = true;
	}

	/// <summary>
	/// The overlay panel also holds progress bars and upgrade effects, so they fade along with the
	/// build flags.
	/// </summary>
	public void HideAllBuildFlags(bool hideAll, float time = 0.25f) {
		var tween = TweenAlpha.Begin(OverlayIconsHolder.gameObject, time, hideAll ? 0.0f : 1.0f);
		tween.method = UITweener.Method.EaseInOut;
		tween.steeperCurves = true;
	}

	/// <summary>
	/// Opens the first district whose ID matches and marks a district as open; an unknown name
	/// changes nothing.
	/// </summary>
	public void ShowDistrictRadial(string districtName) {
		foreach (DistrictMediatedUi district in _districts) {
			if (districtName.Equals(district._DistrictId)) {
				district.SetMenuShown(true);
				_districtOpen = true;
				return;
			}
		}
	}

	private void InitAtlases() {
		NewSettlementAtlases = ClientSingleton.Instance.SettlementBuildingsManager.NewSettlementAtlases;
	}

	/// <summary>
	/// Clearing both flags asks the mediator for the real upgrade state again.
	/// </summary>
	public void TestingResetToRealUpgrades() {
		_mid = false;
		_high = false;
		((SettlementMediator)_mediator).HandleHighMediumRealSetting( _high, _mid);
	}

	public void TestingSetMid() {
		_mid = true;
		_high = false;
		((SettlementMediator)_mediator).HandleHighMediumRealSetting( _high, _mid);
	}
	
	public void TestingSetHigh() {
		_mid = false;
		_high = true;
		((SettlementMediator)_mediator).HandleHighMediumRealSetting(_high, _mid);
	}
	
	/// <summary>
	/// Rebuilds all upgrade artwork from the ordered list. Each upgrade first updates its progress
	/// bar. A finished upgrade that passes DistrictService.IsUpgradeLevel's check and is in config
	/// adds its show and hide lists. An ID missing from config is reported unless it contains
	/// "_lvl_". List order matters because a hide list only removes assets already collected from
	/// earlier upgrades.
	/// </summary>
	public void CheckUpgrades(List<SettlementMediator.UpgradeHolder> upgrades) {
		ClientConfig config = UiModel.ClientConfig;
		// Throws away the artwork holder so the rebuild below starts empty; Unity destroys it at
		// the end of the frame, and the new holder is a separate object.
		RemoveAllUpgradeVisuals();
		Dictionary<UpgradeConfig, List<AssetConfig>> assetsToShow = new Dictionary<UpgradeConfig, List<AssetConfig>>();
		foreach (SettlementMediator.UpgradeHolder upgradeHolder in upgrades) {
			AddAndUpdateOrRemoveUpgradeCircle(upgradeHolder.isPending, upgradeHolder.isResearch, upgradeHolder.districtID, upgradeHolder.upgradeID, ref assetsToShow);
			// if upgrade isn't pending and we're not beyond it, add it in
			if (!upgradeHolder.isPending && !DistrictService.IsUpgradeLevel(upgradeHolder.districtID, upgradeHolder.upgradeID) && config.Upgrades.ContainsKey(upgradeHolder.upgradeID)) {
				UpgradeConfig upgrade = config.Upgrades[upgradeHolder.upgradeID];
				UpdateAssetListFromUpgrade(upgrade, ref assetsToShow);
			}
			else if (!config.Upgrades.ContainsKey(upgradeHolder.upgradeID) && !upgradeHolder.upgradeID.Contains("_lvl_")) {
				// filter out level upgrades - we don't have art
				string msg = String.Format("SettlementManager::CheckUpgrades Could not find asset for upgrade ID {0} (I ignore levels)", upgradeHolder.upgradeID);
				AddNewError(msg);
				Logger.LogUi(LogLevel.ERROR, msg);
			}
		}
		// now add in all assets that are to be shown
		foreach (KeyValuePair<UpgradeConfig, List<AssetConfig>> kvp in assetsToShow) {
			foreach (AssetConfig asset in kvp.Value) {
				AddUpgradeVisual(asset, kvp.Key);
			}
		}
		
		// add animated buildings after all that has happened
		if (_visualsHolder != null) {
			// Searched two levels deep: the per-upgrade holders, then the assets inside them.
			foreach (Transform g in _visualsHolder.transform) {
				foreach (Transform c in g) {
					if (c.GetComponent<SpriteAnimPlayer>() != null) _animatedBuildings.Add(c.gameObject);
				}
			}
		}
		EnableBuildingAnimations(UserPrefs.GetBool("settlement_animations", true));
	}

	/// <summary>
	/// Assumes every listed object still has its SpriteAnimPlayer, which holds while the list
	/// matches the current artwork holder.
	/// </summary>
	public void EnableBuildingAnimations(bool state) {
		foreach (GameObject go in _animatedBuildings) {
			go.GetComponent<SpriteAnimPlayer>().enabled = state;
		}
	}

	/// <summary>
	/// Adds the upgrade's assets under its own key (no key is created when it has none), then
	/// applies its hide lists. Each entry names another upgrade and layer names; the first asset of
	/// that upgrade with the same LayerName is removed from the collected set. E.g. hides {"A":
	/// ["roof"]} drops A's roof asset if A was collected earlier. A layer missing from A's show
	/// list is logged.
	/// </summary>
	private void UpdateAssetListFromUpgrade(UpgradeConfig upgrade, ref Dictionary<UpgradeConfig, List<AssetConfig>> assetsToShow) {
		ClientConfig config = UiModel.ClientConfig;
		
		foreach (AssetConfig asset in upgrade.AssetsToShow) {
			if (!assetsToShow.ContainsKey(upgrade)) {
				assetsToShow.Add(upgrade, new List<AssetConfig>());
			}
			assetsToShow[upgrade].Add(asset);
		}
		foreach (KeyValuePair<string, List<string>> kvp in upgrade.AssetsToHide) {
			foreach (string layerName in kvp.Value) {
				// do one for one
				UpgradeConfig upgradeForHideConfig = config.Upgrades[kvp.Key];
				bool found = false;
				foreach (AssetConfig asset in upgradeForHideConfig.AssetsToShow) {
					if (asset.LayerName == layerName) {
						if (assetsToShow.ContainsKey(upgradeForHideConfig)){
							assetsToShow[upgradeForHideConfig].Remove(asset);
						}
						found = true;
						break;
					}
				}
				if (!found) {
					Logger.LogUi(Belvevik.Lumberjack.LogLevel.ERROR, String.Format("trying to hide {1}/{0} in hidelist of {2} but not found in list of items to show", layerName, upgradeForHideConfig.Name, upgrade.Name));
				}
			}
		}
	}
	/// <summary>
	/// Every 0.33 s, updates each tracked bar's percentage and time label from the district's
	/// active task; zero remaining time shows the completion text, and upgrades without an active
	/// task are skipped.
	/// </summary>
	private void UpdateProgress() {
		if (_upgradeProgress != null) {
			// client config causes collection modified during enumeration exception
			List<string> keyCopy = new List<string>(_upgradeProgress.Keys); 
			foreach (var pendingUpgrade in keyCopy) {
				var progressHolder = _upgradeProgress[pendingUpgrade]._progress;
				PendingTask pendingTask = DistrictService.GetActiveUpgrade(progressHolder.DistrictId, pendingUpgrade);
				if (pendingTask != null) {
					float percent = pendingTask.PercentComplete;
					var bar = progressHolder.Progress.gameObject.GetComponent<BuildingUpgradeBar>();
					bar._timeLabel.text = (pendingTask.RemainingTime == 0) ? L10NUtils.Localize("building_upgrade_complete_label") : L10NUtils.LocalizeTime(pendingTask.RemainingTime, false);

					progressHolder.Progress.ProgressUpdate(percent);
				}
			}
		}
	}
	
	/// <summary>
	/// Destroys each tracked progress bar and the scaffold holders, then empties the tracking
	/// dictionary.
	/// </summary>
	public void PurgeInProgress() {
		foreach (BuildingProgressGroup prog in _upgradeProgress.Values) {
			var progBar = prog._progress.Progress;
			Destroy(progBar.gameObject);
			foreach (var scaffold in _scaffolds) {
				Destroy(scaffold);
			}
		}
		_upgradeProgress.Clear();
	}
	
	
	/// <summary>
	/// Three cases: a tracked upgrade that is no longer pending loses its bar and scaffolding; an
	/// untracked pending upgrade gets a new bar and, if configured, scaffolding; anything else is
	/// left as is.
	/// </summary>
	private void AddAndUpdateOrRemoveUpgradeCircle(
		bool isPending,
		bool isResearch,
		string districtName,
		string upgradeName,
		ref Dictionary<UpgradeConfig, List<AssetConfig>> assetsToShow) {

		float progress = 0.0f; // it's unused at the moment things to do with it all seem to get 0
		// pretty sure we could never have null upgradeProgressdictionary, but lets play safe
		if (_upgradeProgress == null) return;
		if (_upgradeProgress.ContainsKey(upgradeName)) {
			if (!isPending) {
				var bar = _upgradeProgress[upgradeName]._progress.Progress;
				_upgradeProgress.Remove(upgradeName);
				Destroy(bar.gameObject);
				foreach (var scaffold in _scaffolds) {
					// Matches on the "(<upgrade ID>)" part of the holder name. The Unity null
					// check skips holders already destroyed but still in the list.
					if (scaffold != null && scaffold.name.Contains("(" + upgradeName+")")) {
						Destroy(scaffold);
					}
				}
			}
		}
		else if (isPending) {
			ProgressBar progressBar = (ProgressBar)Instantiate(ClientSingleton.Instance.AssetBundleManager.ResourcesLoad("UpgradeProgress", typeof(ProgressBar)));
			progressBar.name = districtName + "_" + upgradeName;
			progressBar.transform.parent = OverlayIconsHolder.gameObject.transform;
			progressBar.transform.localScale = Vector3.one;
			progressBar.CheckFilledSprite(); // hack to ensure filled sprite is set for new Progress bars
			BuildingUpgradeBar bar = progressBar.GetComponent<BuildingUpgradeBar>();
			// The title key is built from the "TRINITY_" prefix plus district and upgrade names.
			bar._titleLabel.text = L10NUtils.Localize("TRINITY_"+districtName+"_"+upgradeName);
			
			// Sets the time label right away instead of waiting for the first UpdateProgress tick.
			PendingTask upgrade = DistrictService.GetActiveUpgrade(districtName, upgradeName);
			bar._timeLabel.text = L10NUtils.LocalizeTime(upgrade.RemainingTime, false);
			
			bar._icon.spriteName = isResearch ? "building_branch_icon_research" : "building_branch_icon_build";

			UpgradeConfig levelConfig = null;
			// Position and scaffolding come from the root level's config, not from the specific
			// upgrade.
			levelConfig = UiModel.ClientConfig.Upgrades[DistrictService.GetRootLevelId(upgradeName)];

			Utilities.Assert(levelConfig != null);
						
			// Same conversion as the half extents describe: icon (1000, 500) gives local (-1048,
			// 1036, 400).
			var xDif = (halfSettlementWidth - levelConfig.IconPositionX);
			var yDif = (halfSettlementHeight - levelConfig.IconPositionY);
			progressBar.transform.localPosition = new Vector3(-xDif, yDif, ProgressBarZ);
			// Starts empty; the next UpdateProgress tick sets the real percentage.
			progressBar.ProgressUpdate(progress);

			
			// create district progress object to keep track
			BuildingProgressGroup progressDuo = new BuildingProgressGroup();
			progressDuo._progress = new DistrictProgress(districtName, progressBar);

			// Both holders may be missing here because CheckUpgrades destroyed the artwork holder
			// just before calling this routine.
			if (_visualsHolder == null) {
				_visualsHolder = new GameObject();
				_visualsHolder.name = "Visuals Holder";
				_visualsHolder.transform.parent = transform;
				_visualsHolder.transform.localPosition = Vector3.zero;
				_visualsHolder.transform.localScale = Vector3.one;
				_visualsHolder.AddComponent<AdditiveSceneEnableDisable>();
			}
			if (_scaffoldingHolder == null) {
				_scaffoldingHolder = new GameObject();
				_scaffoldingHolder.name = "Scaffold Visuals Holder";
				_scaffoldingHolder.transform.parent = transform;
				_scaffoldingHolder.transform.localPosition = Vector3.zero;
				_scaffoldingHolder.transform.localScale = Vector3.one;
				_scaffoldingHolder.AddComponent<AdditiveSceneEnableDisable>();
			}
			
			if (levelConfig.ScaffoldAssets.Count > 0) {
				GameObject buildingScaffoldHolder = new GameObject();
				buildingScaffoldHolder.name = "Scaffolding(" + upgradeName + ")";
				buildingScaffoldHolder.transform.parent = _scaffoldingHolder.transform;
				buildingScaffoldHolder.transform.localPosition = new Vector3(0.0f, 0.0f, -21f);
				buildingScaffoldHolder.transform.localScale = Vector3.one;
				foreach (var scaffoldAssetConfig in levelConfig.ScaffoldAssets) {
					ClientSingleton.Instance.SettlementBuildingsManager.AddAssetToHolder(scaffoldAssetConfig, buildingScaffoldHolder, true, false, false);
				}
				_scaffolds.Add(buildingScaffoldHolder);
			}
			// Recorded last, so UpdateProgress only sees fully built entries.
			_upgradeProgress.Add(upgradeName, progressDuo);
		}
	}

	/// <summary>
	/// Setting the field to null makes the next AddUpgradeVisual or bar creation build a fresh
	/// holder instead of reusing the one being destroyed.
	/// </summary>
	private void RemoveAllUpgradeVisuals() {
		Destroy(_visualsHolder);
		_visualsHolder = null;
		_animatedBuildings.Clear();
	}
	
	/// <summary>
	/// Puts the asset under the upgrade's holder, found by name or created at depth -20. Only the
	/// final upgrade of an interactive building gets the collider; other upgrades get plain
	/// artwork.
	/// </summary>
	private void AddUpgradeVisual(AssetConfig asset, UpgradeConfig upgrade) {
		if (_visualsHolder == null) {
			_visualsHolder = new GameObject();
			_visualsHolder.name = "Visuals Holder";
			_visualsHolder.AddComponent<AdditiveSceneEnableDisable>();
			_visualsHolder.transform.parent = transform;
			_visualsHolder.transform.localPosition = Vector3.zero;
			_visualsHolder.transform.localScale = Vector3.one;
		}
		GameObject holder = null;

		Transform loc = _visualsHolder.transform.Find(asset.UpgradeName);
		if (loc != null) {
			holder = loc.gameObject;
		}
		if (holder == null) {
			holder = new GameObject();
			holder.name = asset.UpgradeName;
			holder.transform.parent = _visualsHolder.transform;
			holder.transform.localPosition = new Vector3(0.0f, 0.0f, -20f);
			holder.transform.localScale = Vector3.one;
		}
		// handle interactions caused by artwork
		if (upgrade.InteractionType != BuildingInteractionType.NONE) {
			if (((SettlementMediator)_mediator).IsFinalUpgrade(upgrade)) {
				MeshCollider added = ClientSingleton.Instance.SettlementBuildingsManager.AddAssetToHolder(asset, holder, true, true, true);
				switch (upgrade.InteractionType) {
					case BuildingInteractionType.CRAFTING:
						added.gameObject.layer = LayerMask.NameToLayer("Settlement");
						UIEventListener.Get(added.gameObject).onClick += HandleCraftingClick;
						// Passes every listed input event on to the BackgroundTouch object, so
						// gestures that start on the building still reach the background.
						UIForwardEvents forwarder = added.gameObject.AddComponent<UIForwardEvents>();
						forwarder.target = GameObject.FindWithTag("BackgroundTouch");
						forwarder.onClick = true;
						forwarder.onDoubleClick = true;
						forwarder.onDrag = true;
						forwarder.onDrop = true;
						forwarder.onHover = true;
						forwarder.onInput = true;
						forwarder.onPress = true;
						forwarder.onScroll = true;
						forwarder.onSelect = true;
						forwarder.onSubmit = true;
						if (asset.ShowSpecialMarkerOver) {
							GameObject markerPrefab = Utilities.InstantiatePrefab("CraftingMenuButton", added.gameObject, true);
							markerPrefab.GetComponent<CraftingMenu>().SetupMenu(_settlementCamera, _uiCamera);
						}
						break;
					default:
						// if this occurs, the definition on interactionType is not yet handled. Look at other cases above
						Logger.LogUi(LogLevel.ERROR, "ERROR - UNHANDLED interaction type found - needs to be implemented");
						break;
				}
			} else {
				ClientSingleton.Instance.SettlementBuildingsManager.AddAssetToHolder(asset, holder, true);
			}
		} else {
			// just add in as normal, no collider, no scaling tween
			ClientSingleton.Instance.SettlementBuildingsManager.AddAssetToHolder(asset, holder, true);
		}
	}

	/// <summary>
	/// Watchtower level upgrades get no effect. Other upgrades get a "sacredGround" effect on the
	/// overlay panel at the root level's icon position, at depth 0.
	/// </summary>
	public void AddUpgradeEffect(string upgradeName) {
		if (upgradeName.StartsWith(Utilities.WATCHTOWER_UPGRADE_LVL_PREFIX)) {
			return;
		}
		
		UpgradeConfig rootUpgrade = UiModel.ClientConfig.Upgrades[DistrictService.GetRootLevelId(upgradeName)];
			
		Utilities.Assert(rootUpgrade != null);
		float x = (halfSettlementWidth - rootUpgrade.IconPositionX);
		float y = (halfSettlementHeight - rootUpgrade.IconPositionY);

		var holder = Instantiate(ClientSingleton.Instance.AssetBundleManager.ResourcesLoad("sacredGround")) as GameObject; 
		holder.transform.parent = OverlayIconsHolder.gameObject.transform;
		holder.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		holder.transform.localPosition =  new Vector3(-x, y, 0.0f);
		holder.layer = LayerMask.NameToLayer("Settlement");
	}

	/// <summary>
	/// Opening fades out over 0.5 s; closing fades back in over 0.25 s.
	/// </summary>
	public void HandleFullScreenOpen() {
		DisableAllRadials(true, 0.5f);
		HideAllBuildFlags(true, 0.5f);
	}

	public void HandleFullScreenClose() {
		DisableAllRadials(false, 0.25f);
		HideAllBuildFlags(false, 0.25f);
	}

	/// <summary>
	/// Returns the first district with a matching ID, or null when none matches.
	/// </summary>
	public DistrictMediatedUi GetDistrictUi(string id) {
		DistrictMediatedUi returnValue = null;
		foreach (DistrictMediatedUi district in _districts) {
			if (id == district._DistrictId) {
				returnValue = district;
				break;
			}
		}
		return returnValue;
	}

	/// <summary>
	/// True as soon as any district reports itself active.
	/// </summary>
	public bool ProcessBGClick() {
		foreach (DistrictMediatedUi district in _districts) {
			if (district.DistrictActive == true) return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Clears the commander selection on the bar that AddSceneComponents registered; if none is
	/// registered, it only logs.
	/// </summary>
	private void OnBackgroundClick() {
		if (_stateManager != null && _stateManager.SceneComponents.ContainsKey("MapCommanderBar")) {
			HudCommandersBar worldCommanderBar = (HudCommandersBar)_stateManager.SceneComponents["MapCommanderBar"];
			worldCommanderBar.ClearSelectedCommander();
		}
		else {
			Logger.LogUi(LogLevel.INFO, "SettlementManager OnBackgroundClick: could not assign HudCommandersBar");
		}
		
		
	}

	#endregion
	
	# region events
	
	/// <summary>
	/// The clicked object is ignored; every crafting building opens the same refinement screen.
	/// </summary>
	private void HandleCraftingClick(GameObject go) {
		Crafting.TriggerOpenCraftingScreen(CraftingScene.SceneMode.MaterialRefinement, null);
	}

	#endregion

	#region thead stuff
	// Module to encapsulate Progress and the containing building in a navigable way without introducing more dictionaries
	private class BuildingProgressGroup
	{
		/// <summary>
		/// Holds the district ID and the bar; UpdateProgress reads both, and removal destroys the
		/// bar through it.
		/// </summary>
		public DistrictProgress _progress;
	}

	/// <summary>
	/// Target of the delayed Invoke in Start, found by name.
	/// </summary>
	private void CheckForDeferredBundles() {}

	#endregion
}
