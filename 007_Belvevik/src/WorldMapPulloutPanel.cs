/*
 * A world map side panel run by the UI state manager. InitUIFromCache finds the map manager, hooks
 * the coordinate fields, coordinate-change events and the location-allowed callback, and fills in
 * the province and coordinates. ShowUI and HideUI play the tween group; HideUI also returns the
 * map to normal mode and drops the location callback. Tabs switch between the alliances view and
 * the move view. Move mode puts the map into MovingKingdom until the map reports a permitted
 * location, which shows the premium confirm button with its cost. Update refreshes the cooldown
 * every frame.
 */
using UnityEngine;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.View.WorldMap.Mediators;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client.Events;
using Belvevik.Kotr.Model.WorldMap;

public class WorldMapPulloutPanel : MonoBehaviour, IUIManaged
{
	[SerializeField]
	private TweenGroup _tweenGroup;

	[SerializeField]
	private UIEventListener _eventListener;
	[SerializeField]
	private GameObject _contentHolder;

	[SerializeField]
	private UIEventListener _moveKingdomCancel;

	[SerializeField]
	private string _moveClickSoundName;

	[SerializeField]
	private UIInput _rTargetTile;
	[SerializeField]
	private UIInput _xTargetTile;
	[SerializeField]
	private UIInput _yTargetTile;
	
	[SerializeField]
	private UIImageButton _goButton;

	[SerializeField]
	private UIImageButton _homeButton;

	[SerializeField]
	private GameObject _waitingMoveHolder;
	[SerializeField]
	private GameObject _alliancesHolder;
	[SerializeField]
	private GameObject _moveKingdomMode;
	[SerializeField]
	private GameObject _cooldownMode;
	[SerializeField]
	private GameObject _normalMode;


	[SerializeField]
	private UIEventListener _showMoveKingdomListener; 
	
	[SerializeField]
	private UIEventListener _alliancesTabListener;
	[SerializeField]
	private UIEventListener _moveTabListener;

	[SerializeField]
	private GameObject _cooldownButtonHolder;
	[SerializeField]
	private UILabel _cooldownLabel;

	[SerializeField]
	private UILabel _freeMoveLabel;

	[SerializeField]
	private UILabel _provinceLabel;

	private PremiumButton _moveKingdomGold;	
	
	private AudioClip _moveClickSound;
	private IUIStateManager _stateManager;
	private global::Belvevik.Kotr.Services.AudioManager _audioManager;
	
	private WorldMapManager _worldManager;

	private bool _modeNormal;

	/// <summary>
	/// Shows or hides the confirm button. Every set also refreshes the cost and the free-move
	/// label, so it needs _worldManager.
	/// </summary>
	public bool ConfirmActive {
		get {
			return _moveKingdomGold.gameObject.activeSelf;
		}
		set {
			_moveKingdomGold.gameObject.SetActive(value);
			SetMoveKingdomCost();
		}
	}

	/// <summary>
	/// The label colour for a coordinate field the user has selected; GoToPos sets it back to
	/// white.
	/// </summary>
	private Color changedColor = Utilities.CompleteGreenColor;

	/// <summary>
	/// A positive cooldown shows the cooldown view and its time text and hides the button holder;
	/// zero or less does the reverse. Nothing happens while no map manager is known.
	/// </summary>
	private void ValidateCooldown()
	{
		if (_worldManager != null)
		{
			long cooldown = _worldManager.GetMoveSettlementCooldown();
			_cooldownMode.SetActive(cooldown > 0); 
			_cooldownButtonHolder.SetActive(cooldown <= 0);

			_cooldownLabel.text = L10NUtils.LocalizeTimeToTwoDegrees(cooldown);
		}
	}

	private void Awake()
	{
		// The login caches this panel before any map exists: the manager is looked up again when the panel is used.
		_worldManager = GameObject.FindGameObjectWithTag("MapManager")?.GetComponent<WorldMapManager>();

		// The confirm button is created under the move-kingdom view, so it is visible only in move
		// mode.
		_moveKingdomGold = Utilities.InstantiatePrefab("PremiumbuttonWidget", _moveKingdomMode, true).GetComponent<PremiumButton>();
		_moveKingdomGold.transform.localPosition = new Vector3(-190f, -251f, -5f);
		_moveKingdomGold.PremiumButtonType = PremiumButton.ButtonType.Premium;
		_moveClickSound = global::Belvevik.Kotr.Services.ClientSingleton.Instance.AssetBundleManager.LoadAsset(_moveClickSoundName, typeof(AudioClip)) as AudioClip;
		
		_stateManager = global::Belvevik.Kotr.Services.ClientSingleton.Instance.UIStateManager;

		_audioManager = global::Belvevik.Kotr.Services.ClientSingleton.Instance.AudioManager;
		// Removing each handler before adding it keeps every one attached exactly once.
		_moveKingdomCancel.onClick -= OnCancel;
		_moveKingdomGold.OnClick -= OnConfirm;
		_eventListener.onClick -= OnClose;

		_moveKingdomCancel.onClick += OnCancel;
		_moveKingdomGold.OnClick += OnConfirm;
		_eventListener.onClick += OnClose;

		// InitUIFromCache later removes GoHome and adds it again, so it stays attached once.
		UIEventListener.Get(_homeButton.gameObject).onClick += this.GoHome;
		_showMoveKingdomListener.onClick += this.HandleTriggerMoveKingdomClicked;

		_alliancesTabListener.onClick += this.HandleShowAlliancesTabClicked;
		_moveTabListener.onClick += this.HandleShowMoveTabClicked;
	}

	// Use this for initialization
	private void Start () 
	{
		DisplayCurrentCoords(MapTouchCapture.GetCoordsInRealm());
	}

	/// <summary>
	/// Refills the three coordinate fields and disables Go, which discards any edits not yet
	/// submitted.
	/// </summary>
	private void DisplayCurrentCoords(MapPoint coordsInRealm)
	{
		if(_worldManager == null) {
			_worldManager = GameObject.FindGameObjectWithTag("MapManager").GetComponent<WorldMapManager>();
		}

		MapPoint gridUpperLeftPoint = _worldManager.ConvertToRealmPoint(WorldMapMediator.GridUpperLeft);

		_rTargetTile.selected = false;
		_xTargetTile.selected = false;
		_yTargetTile.selected = false;

		// A negative index leaves the R field holding its previous text.
		int newR = _worldManager.ConvertRealmPointToIndex(gridUpperLeftPoint);

		if(newR >= 0)
		{
			_rTargetTile.text = newR.ToString();
		}

		_xTargetTile.text = Utilities.Clamp(coordsInRealm.X, 0, _worldManager.GetRealmSize()).ToString();
		_yTargetTile.text = Utilities.Clamp(coordsInRealm.Y, 0, _worldManager.GetRealmSize()).ToString();

		_goButton.enabled = false;

	}

	/// <summary>
	/// Selecting a field enables Go and marks that field with changedColor; the X and Y handlers
	/// below do the same.
	/// </summary>
	private void RfieldSelected(string selection)
	{
		_goButton.enabled = true;
		_rTargetTile.label.color = changedColor;
	}

	private void XfieldSelected(string selection)
	{
		_goButton.enabled = true;
		_xTargetTile.label.color = changedColor;
	}
	
	private void YfieldSelected(string selection)
	{
		_goButton.enabled = true;
		_yTargetTile.label.color = changedColor;
	}
	
	/// <summary>
	/// Text that fails to parse falls back to 0; for example, an empty Y field pans to (r, x, 0).
	/// Afterwards Go is disabled and all three colours are reset.
	/// </summary>
	private void GoToPos(GameObject button)
	{
		int r = 0, x = 0, y = 0;
		bool success = int.TryParse(_rTargetTile.text, out r);
		if(!success)
		{
			r = 0;
		}
		
		success = int.TryParse(_xTargetTile.text, out x);
		if(!success)
		{
			x = 0;
		}
		
		success = int.TryParse(_yTargetTile.text, out y);
		if(!success)
		{
			y = 0;
		}
		
		_worldManager.PanToRealmTile(r, x, y);
		_goButton.enabled = false;
		_rTargetTile.label.color = Color.white;
		_xTargetTile.label.color = Color.white;
		_yTargetTile.label.color = Color.white;
		
	}
	
	private void GoHome(GameObject button)
	{
		_worldManager.PanHome();
	}

	/// <summary>
	/// The button is reset before the new cost is set. The free-move label shows only while our
	/// realm is closing.
	/// </summary>
	private void SetMoveKingdomCost()
	{
		_moveKingdomGold.ResetButton();
		_moveKingdomGold.PremiumValue = _worldManager.GetMoveKingdomCost();
		_freeMoveLabel.gameObject.SetActive(_worldManager.IsOurRealmClosing());
	}

	private void OnCancel(GameObject button)
	{
		SetMoveMode(true);
	}

	/// <summary>
	/// Leaves move mode before asking the state manager to hide this panel.
	/// </summary>
	private void OnClose(GameObject go)
	{
		SetMoveMode(true);
		
		_stateManager.HideUI(this.gameObject);
	}

	private void OnConfirm(GameObject button)
	{
		// The move is requested only when no commanders are away; otherwise an alert explains why
		// not. In both cases the panel returns to normal mode.
		bool colonyNotOut = !this._worldManager.HaveCommandersAwayFromKingdom();
		if(colonyNotOut)
		{
			this._worldManager.OnConfirmMoveKingdom();
			this.PlaySound();
		}
		else
		{
			Utilities.ShowAlert(Alert.AlertType.confirmOnly, 
			                    L10NUtils.Localize("move_kingdom_cannot_header"), 
			                    L10NUtils.Localize("move_kingdom_cannot_body"), 
			                    0L);
		}

		this.SetMoveMode(true);
	}

	public void PlaySound()
	{
		_audioManager.PlaySoundClip(_moveClickSound);
	}
	
	private void HandleTriggerMoveKingdomClicked(GameObject go)
	{
		SetMoveMode(false);
	}
	
	private void HandleShowMoveTabClicked(GameObject go)
	{
		SetMoveMode(true);
		_alliancesHolder.gameObject.SetActive(false);
		_waitingMoveHolder.SetActive(true);
	}
	
	private void HandleShowAlliancesTabClicked(GameObject go)
	{
		SetMoveMode(true);

		_alliancesHolder.gameObject.SetActive(true);
		_waitingMoveHolder.SetActive(false);
	}

	/// <summary>
	/// Keeps the panel's view and the map's mode in step. Entering move mode also hides the confirm
	/// button until LocationPermitted shows it again.
	/// </summary>
	private void SetMoveMode(bool normal)
	{
		_modeNormal = normal;
		_normalMode.SetActive(normal);
		_moveKingdomMode.SetActive(!normal);

		if(normal)
		{
			// turn off kingdom move mode
			if(_worldManager.Mode != WorldMapManager.MapMode.Normal)
			{
				_worldManager.Mode = WorldMapManager.MapMode.Normal;
			}
		}
		else
		{
			ConfirmActive = false;
			// turn on kingdom move mode
			if(_worldManager.Mode != WorldMapManager.MapMode.MovingKingdom)
			{
				_worldManager.Mode = WorldMapManager.MapMode.MovingKingdom;
			}
		}
	}

	/// <summary>
	/// Refreshing every frame keeps the countdown text current while the panel is up.
	/// </summary>
	private void Update()
	{
		ValidateCooldown();
	}

	/// <summary>
	/// The map manager calls this through MapLocationAllowedCallback, which InitUIFromCache hooks
	/// up.
	/// </summary>
	private void LocationPermitted()
	{
		ConfirmActive = true;
		PlaySound();
	}

	public void InitUIFromCache (params object[] args)
	{
		if(_worldManager == null) {
			_worldManager = GameObject.FindGameObjectWithTag("MapManager").GetComponent<WorldMapManager>();
		}
		ConfirmActive = false;

		// HideUI removes this subscription, so each InitUIFromCache must be paired with a HideUI.
		this._worldManager.MapLocationAllowedCallback += this.LocationPermitted;

		// Every init opens on the alliances tab.
		_alliancesTabListener.GetComponent<RadioButton>().isChecked = true;
		_alliancesHolder.gameObject.SetActive(true);
		_waitingMoveHolder.SetActive(false);

		UIEventListener.Get(_homeButton.gameObject).onClick -= this.GoHome;
		UIEventListener.Get(_homeButton.gameObject).onClick += this.GoHome;

		MapControl.OnCoordsInRealmChanged -= DisplayCurrentCoords;
		MapControl.OnCoordsInRealmChanged += DisplayCurrentCoords;

		_goButton.gameObject.GetComponent<UIEventListener>().onClick -= this.GoToPos;
		_goButton.gameObject.GetComponent<UIEventListener>().onClick += this.GoToPos;
		
		_rTargetTile.onSelect -= this.RfieldSelected;
		_xTargetTile.onSelect -= this.XfieldSelected;
		_yTargetTile.onSelect -= this.YfieldSelected;

		_rTargetTile.onSelect += this.RfieldSelected;
		_xTargetTile.onSelect += this.XfieldSelected;
		_yTargetTile.onSelect += this.YfieldSelected;

		var province = 0;

		province = _worldManager.GetProvinceId();

		// Province ids are zero-based here while the localization keys count from 1; for example,
		// id 0 looks up "province_name_PROV_1".
		_provinceLabel.text = L10NUtils.Localize("province_name_PROV_"+(province+1)).ToUpperDigit();

		DisplayCurrentCoords(MapTouchCapture.GetCoordsInRealm());
	}
	
	public void ShowUI(OnAnimationCompleted callback)
	{
		// Turns the state manager's callback into the tween group's delegate type, using the same
		// target and method, so it runs once all the tweens finish.
		this._tweenGroup.onFinished = (TweenGroup.AllTweensCompleted)global::System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
		this._tweenGroup.Play(true);

		ValidateCooldown();

		DisplayCurrentCoords(MapTouchCapture.GetCoordsInRealm());
	}
	
	public void HideUI(OnAnimationCompleted callback)
	{
		this._tweenGroup.onFinished = (TweenGroup.AllTweensCompleted)global::System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
		this._tweenGroup.Play(false);

		// Hiding always returns the map to normal mode, so the map is not left in MovingKingdom.
		if(!(this._worldManager.Mode == WorldMapManager.MapMode.Normal)) {
			this._worldManager.Mode = WorldMapManager.MapMode.Normal;
		}

		this._worldManager.MapLocationAllowedCallback -= this.LocationPermitted;

	}
	
	/// <summary>
	/// The location callback is dropped in HideUI, not here, and the GoHome and Go listeners stay
	/// attached.
	/// </summary>
	public void ReturnUIToCache()
	{
		_rTargetTile.onSelect -= this.RfieldSelected;
		_xTargetTile.onSelect -= this.XfieldSelected;
		_yTargetTile.onSelect -= this.YfieldSelected;

		MapControl.OnCoordsInRealmChanged -= DisplayCurrentCoords;
	}
}
