/*
 * Base behaviour for a district menu drawn in the UI layer over a settlement district. Outside
 * code calls SetupMenu with the district id and both cameras, which fills the tower holder with
 * the district's flag-building models. Callbacks are registered through the Set...Handler methods,
 * and the menu invokes each one only when it is non-null. Start plays the tween group forward and
 * then calls the virtual Started hook, which subclasses extend to apply the current zoom. The help
 * label text is built from the menu id at the end of a frame, both after Start and after each
 * enable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Belvevik.Kotr.View.Settlement.UI.API;
using Belvevik.Kotr.View.Settlement.Mediators;
using Belvevik.Kotr.Services;
using Belvevik.Lumberjack;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services.ClientConfig;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;


public abstract class DistrictMenu : MonoBehaviour, IDistrictMenu {
	
	private const float WORKERS_X_OFFSET = -250.0f;
	private const float WORKERS_Y_OFFSET = 120.0f;
	
	/// <summary>
	/// Subclasses show their extra details when the scene camera's orthographic size is below this
	/// value, which means zoomed in closer.
	/// </summary>
	protected const float SHOWING_ZOOM_LEVEL = 1.7f;
	
	protected const string WORKER_ICON = "radial_icon_manage_workers";
	protected const string UPGRADES_ICON = "radial_icon_buildings";
    
	public GameObject _holder;
	public GameObject _towerHolder;

	public GameObject _defendedIcon;
	public GameObject _extraInfoGroup;

	protected OnDisplayUpgradeBuilding showUpgradesHandler = null;

	protected Dictionary<string, string> _iconNames;
	
	public TweenGroup _tweenGroup;

	public FullScreenMenuOpen _fullScreenMenuOpenHandler;
	public FullScreenMenuClose _fullScreenMenuCloseHandler;

	protected string _menuId;
	protected OnDistrictMenuPressed _menuPressedHandler;
	protected OnDistrictMenuDismissed _menuDismissedHandler;
	protected bool _isShown = false;

	protected Vector3 _extraInfoWorldOffset = Vector3.zero;
	protected Vector3 _worldPosition;
    protected Camera _cam;
	protected Camera _uicam;
	
	public void ShowDefended( bool defended )
	{
		_defendedIcon.SetActive(defended);
	}

	public string MenuId
	{
		get { return _menuId;}
	}

	public void SetUpgradesHandler( OnDisplayUpgradeBuilding handler )
	{
		this.showUpgradesHandler = handler;
	}

	void Start()
	{
		if (_tweenGroup != null)
		{
			_tweenGroup.Play( true );
		}

		Started();
	}
	
	/// <summary>
	/// Both overrides call this base version, so the help label coroutine still starts.
	/// </summary>
	protected virtual void Started() {
		StartCoroutine("SetHelpLabel");
	}
	
	void OnEnable()
	{
		StartCoroutine("SetHelpLabel");
	}
	
	IEnumerator SetHelpLabel()
	{
		// Waiting until the end of the frame lets a SetupMenu call made in the same frame store
		// _menuId before the localization key is built from it.
		yield return new WaitForEndOfFrame();
		// The true argument includes inactive children, so a label whose object is switched off is
		// still found and then activated.
		HelpLabel lbl = GetComponentsInChildren<HelpLabel>(true)[0];
		if (lbl!=null)
		{
			lbl.SetText("settlement_district_"+_menuId);
			lbl.gameObject.SetActive(true);
		}
	}

	public virtual void Appear()
	{
	}
	
	public virtual void SetupMenu( string menuId, Vector3 worldPosition, Camera cam, Camera uicam )
	{
	    _menuId = menuId;
		this._worldPosition = worldPosition;
		this._cam = cam;
		this._uicam = uicam;
        
		// Grab information about the stuff to show
		var uiModel = ClientSingleton.Instance.UiModel;
		// The menu id is used as the district name, and the district's FlagBuilding then keys the
		// upgrade config whose assets are shown.
		var districtConfig = uiModel.GetDistrictByName(_menuId);

		try {
			UpgradeConfig upgradeConfig = uiModel.ClientConfig.Upgrades[districtConfig.FlagBuilding];
			
			// Instead of setting icon we set up the assets
			foreach (AssetConfig assetConfig in upgradeConfig.AssetsToShow) {
				
				MeshCollider collider = (MeshCollider)ClientSingleton.Instance.SettlementBuildingsManager.AddAssetToHolder(assetConfig,
					_towerHolder,
					false, true);
				
				// Change layer and disable collider
				collider.gameObject.layer = LayerMask.NameToLayer("Settlement");
				// A disabled collider takes no raycasts, so the model drawn inside the menu cannot
				// be clicked.
				collider.enabled = false;
			}
			
		} catch (KeyNotFoundException) {
			// A flag building missing from the upgrades table is logged, and the menu is left
			// without tower models.
			Logger.LogUi(LogLevel.ERROR, string.Format("Could not find key in client config for flag {0}",
			                                           districtConfig.FlagBuilding));
		}
	}
	
	void FlagClicked( GameObject go )
	{
		if (_menuPressedHandler!=null)
		{
			_menuPressedHandler();
		}
	}
	
	public void SetFullScreenMenuOpenHandler( FullScreenMenuOpen handler )
	{
		this._fullScreenMenuOpenHandler = handler;
	}

	public void SetFullScreenMenuCloseHandler( FullScreenMenuClose handler )
	{
		this._fullScreenMenuCloseHandler = handler;
	}
	
	protected void HandleFullScreenOpen( ShowableWidget widget )
	{
		if(_fullScreenMenuOpenHandler!=null)
		{
			_fullScreenMenuOpenHandler();
		}
	}
	
	protected void HandleFullScreenClose( ShowableWidget widget )
	{
		if(_fullScreenMenuCloseHandler!=null)
		{
			_fullScreenMenuCloseHandler();
		}
	}

	public void SetMenuPressedHandler( OnDistrictMenuPressed handler )
	{
		this._menuPressedHandler = handler;
	}
	
	public void SetMenuDismissedHandler( OnDistrictMenuDismissed handler )
	{
		this._menuDismissedHandler = handler;
	}

	public void SetShown( bool status )
	{
		_isShown = status;
	}
}
