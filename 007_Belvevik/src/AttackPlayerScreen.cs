/*
 * Drives the screen for attacking another player's kingdom, where the player picks target
 * districts, a commander and optional kill-streak insurance, and can send a scout first.
 * InitUIFromCache takes the target's arguments, ShowUI resets the districts and fills the
 * commander list, and HideUI or ReturnUIToCache clear the selection again. District clicks and
 * hovers change the selection and hover lists, Validate turns that state plus the chosen commander
 * into which buttons and labels show, and Update fades the hover glows every frame. The mediator,
 * created in InitMediator and dropped in ReturnUIToCache, calls back into the public methods with
 * scouting data, costs and the battle rating change.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Info;
using Belvevik.Lumberjack;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client;
using Belvevik.Server.Api;
using Belvevik.Kotr.Model.Scouting;

//AttackPlayerScreen
public class AttackPlayerScreen : Belvevik.Shared.UI.MediatedUi, IUIManaged
{
	/// <summary>
	/// Signature of OnAttack: the target kingdom id, the chosen districts as district name strings,
	/// the commander id and the planned travel path.
	/// </summary>
	public delegate void AttackDistrictsDelegate( string targetKingdomId, List<string> districtIDs, int withCommanderId, TravelPath tp );

	/// <summary>
	/// Each value is also an index into the serialized per-district lists (colliders, glow sprites,
	/// pads, scout report instantiators), so those lists must hold at least Count entries in this
	/// order. Keep comes last, so loops that stop at Keep touch only the four resource districts.
	/// </summary>
	private enum AttackDistricts
	{
		Ore				= 0,
		Food			= 1,
		Stone			= 2,
		Timber			= 3,
		Keep			= 4,
	
		Count, //total count
	}

	/// <summary>
	/// Positions of InitUIFromCache's arguments, in the order RemoteKingdomRadialMenu passes them.
	/// Slot 4 holds the kingdom's level number, which this screen does not read; KINGDOM_LEVEL is
	/// the flag that the level is in attack range.
	/// </summary>
	private enum ArgumentType
	{
		EXPLORE_MAP				= 0,
		KINGDOM_ID				= 1,
		KINGDOM_NAME			= 2,
		KINGDOM_ALLIANCE_INFO	= 3,
		KINGDOM_LEVEL			= 5,
		KINGDOM_PVP_ALLOWED		= 6,
		KINGDOM_TRAVEL_PATH		= 7,
		KINGDOM_SHIELDED		= 8,
	}

	/// <summary>
	/// Invoked by ContinueWithAttack; when nothing is subscribed, pressing attack does nothing
	/// after its checks pass.
	/// </summary>
	public AttackDistrictsDelegate OnAttack;
	public TweenGroup.AllTweensCompleted SecondaryHideCallback { get; set; }

	public AllianceInfo AllianceInfo{ get; set; }
	/// <summary>
	/// Taken from ClientSingleton in Awoken and used to instantiate and show popups.
	/// </summary>
	IUIStateManager _stateManager;
	[HideInInspector]
	public string TargetKingdomId;

	[SerializeField] GameObject 		_battleRatingGroup = null;
	[SerializeField] UILabel 			_battleRatingChangeLabel = null;
	[SerializeField] PrefabInstantiator _scoutingPrefabInstantiator = null;
	[SerializeField] List<PrefabInstantiator> _scoutReportInstantiators = null;
	[SerializeField] PrefabInstantiator _commanderSelectionWidget = null;

	[SerializeField] List<UIEventListener> _districtColliders;
	[SerializeField] List<UISprite> _hoverGlowSprites;
	[SerializeField] UISprite _keepUnselected;

	[SerializeField] List<DistrictPad> _districtPads;
	[SerializeField] UISprite _keepFogMesh;
	[SerializeField] UIEventListener _attackButton;
	[SerializeField] UIEventListener _selectButton;
	[SerializeField] private GameObject _errorHolder;
	[SerializeField] private UIEventListener _closeButton;

	[SerializeField] private UILabel _playerName;
	[SerializeField] private UILabel _allianceName;
	[SerializeField] private UILabel _travelTime;
	[SerializeField] private SigilSpriteController _sigil;
	[SerializeField] private PrefabInstantiator _premiumButtonHolder;

	[SerializeField] private GameObject _killStreakPossibleIcon;
	[SerializeField] private GameObject _killStreakNotPossibleIcon;

	[SerializeField] private UILabel _insureLabel;
	[SerializeField] private UILabel _insuredLabel;
	PremiumButton _insureButton;

	/// <summary>
	/// Stays false from ShowUI until the mediator delivers a value through BattleRatingDelta, so no
	/// stale rating is shown.
	/// </summary>
	bool _haveBattleRatingDelta = false;

	AttackPlayerScreenMediator _attackPlayerScreenMediator;
	ScoutingPrefabHolder 		_scoutingPrefab;
	/// <summary>
	/// Set by UpdateCanAffordScout and read by HandleScoutClick.
	/// </summary>
	bool _canAffordToScout = false;

	/// <summary>
	/// Filled in Awoken with one report per district, so _scoutReports[i] belongs to district i.
	/// </summary>
	List<DistrictScoutInfo> 	_scoutReports = new List<DistrictScoutInfo>();

	CommanderSelection 			_commanderSelection;
	private WorldMapManager 	_worldMapManager;

	/// <summary>
	/// District indices in the order they were clicked; this order is kept when they become name
	/// strings for OnAttack.
	/// </summary>
	private List<int> 			_selectedDistricts = new List<int>();
	/// <summary>
	/// Indices whose collider is currently hovered; Update raises their glow.
	/// </summary>
	List<int> 					_hoverDistricts = new List<int>();

	/// <summary>
	/// -1 means no commander chosen, which Validate treats as invalid.
	/// </summary>
	private int 				_selectedCommanderId = -1;
	/// <summary>
	/// These three default to allowing the attack until InitUIFromCache overwrites them from its
	/// arguments.
	/// </summary>
	private bool				_inLevelRange = true;
	private bool				_pvpOnTargetAllowed = true;
	private bool				_targetShielded = false;

	TravelPath 					_travelPath;


	/// <summary>
	/// Indices 0 to 3 map to their resource type; Keep and any other value, such as Count, fall
	/// through to KEEP.
	/// </summary>
	private Belvevik.Kotr.Model.ResourceTypes GetResourceType( int index )
	{
		AttackDistricts dist = (AttackDistricts) index;
		switch ( dist )
		{
			case AttackDistricts.Food:
				return Belvevik.Kotr.Model.ResourceTypes.FOOD;
			case AttackDistricts.Ore:
				return Belvevik.Kotr.Model.ResourceTypes.ORE;
			case AttackDistricts.Stone:
				return Belvevik.Kotr.Model.ResourceTypes.STONE;
			case AttackDistricts.Timber:
				return Belvevik.Kotr.Model.ResourceTypes.TIMBER;
			case AttackDistricts.Keep:
					break;
		}

		return Belvevik.Kotr.Model.ResourceTypes.KEEP;
	}

	/// <summary>
	/// A delta of 12 is shown with a leading plus and in green, a negative delta keeps its own
	/// minus sign and turns red, and exactly 0 shows as "+0" in white.
	/// </summary>
	private void UpdateBattleRatingPotential( bool showRating )
	{
		_battleRatingGroup.SetActive( showRating );

		if ( showRating )
		{
			_battleRatingChangeLabel.text = _battleRatingDelta >= 0f ? ( "+" + L10NUtils.LocalizeNumber( _battleRatingDelta, 0 ) ) : L10NUtils.LocalizeNumber( _battleRatingDelta, 0 );

			_battleRatingChangeLabel.color = _battleRatingDelta > 0f ? Utilities.KOTR_Green_Color : ( _battleRatingDelta < 0f ? Utilities.KOTR_Red_Color : Color.white );
		}
	}

	float _battleRatingDelta;
	/// <summary>
	/// Keeps only the Winner value of the tuple, and shows it only while the Keep pad is enabled,
	/// since the rating change is tied to attacking the keep.
	/// </summary>
	public void BattleRatingDelta( BattleRatingsTuple result )
	{
		_haveBattleRatingDelta = true;
		_battleRatingDelta = result.Winner;
		// The flag was just set, so this shows the rating exactly when the Keep pad is enabled.
		UpdateBattleRatingPotential( _haveBattleRatingDelta && _districtPads[ (int)AttackDistricts.Keep ].DistrictEnabled );
	}

	/// <summary>
	/// The GameObject argument is not read; this runs either directly from AttackPressed with null
	/// or as the shield popup's callback.
	/// </summary>
	void ContinueWithAttack(GameObject go)
	{
		CommanderData selectedCommander = CommanderService.GetCommander( _selectedCommanderId );
		// The level-range and PvP checks run before the commander check, so a blocked target shows
		// its popup even when no commander is selected.
		if ( _inLevelRange && !_pvpOnTargetAllowed)
		{
			ControllerData cd = new ControllerData();
			cd.TypeOfUI = UITypes.PANEL;
			cd.Animated = true;
			string level = L10NUtils.LocalizeNumber( ServerConfig.StaticModel.Config.PvpConfig.MinPvpLevel );
			// The format string receives the minimum PvP level twice, once for each of its
			// placeholders.
			var popupString = string.Format( L10NUtils.Localize( "popup_cannot_attack_beginner" ), level, level );
			GameObject popup = _stateManager.InstantiateUI("PopupWindowSmall", cd, "ProvinceNoAttackPopup", popupString );
			_stateManager.ShowUI( popup );
			return;
		}
		else if ( !_inLevelRange )
		{
			ControllerData cd = new ControllerData();
			cd.TypeOfUI = UITypes.PANEL;
			cd.Animated = true;
			GameObject popup = _stateManager.InstantiateUI("PopupWindowSmall", cd, "LevelBandingPopup" );
			_stateManager.ShowUI( popup );
			return;
		}

		// A missing commander or one that cannot attack returns silently; Validate has already
		// hidden the attack button in that case.
		if ( selectedCommander != null && selectedCommander.CanAttack )
		{
			if ( OnAttack != null )
			{
				List<string> tempList = new List<string>();
				// Converts enum indices to district name strings, because OnAttack works with
				// district names rather than indices.
				foreach ( int i in _selectedDistricts )
					tempList.Add(GetDistrictNameFromIndex(i));

				OnAttack( TargetKingdomId, tempList, selectedCommander.Id, _travelPath );

				ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset( "sfx/attack_button_02", typeof(AudioClip) ) as AudioClip);

				// The planned path on the world map is cleared once the attack is handed off.
				_worldMapManager.ClearPlannedPath();

				ClientSingleton.Instance.UIStateManager.HideUI( gameObject );
			}
		}
	}

	/// <summary>
	/// Refuses targets whose alliance lists the local user as a member or pending member, then
	/// routes through the shield popup if the player still has shield time left.
	/// </summary>
	void AttackPressed(GameObject go)
	{
		if ( AllianceInfo != null)
		{
			if (AllianceInfo.Members.Contains( SettlementService.GetUserId() ) || AllianceInfo.PendingMembers.Contains( SettlementService.GetUserId() ) )
			{
				Utilities.ShowAlert( Alert.AlertType.confirmOnly, L10NUtils.Localize("cannot_attack"), L10NUtils.Localize("alliances_cant_attack_members") );
				return;
			}
		}

		// With shield time remaining, the attack continues only through the popup's callback, so
		// the player must confirm it there first.
		if ( SettlementService.GetShieldTimeRemaining() > 0 )
		{
			GameObject popupShield = _stateManager.InstantiateUI( "ShieldAttackPopup", SettlementService.GetShieldTimeRemaining(), new UIEventListener.VoidDelegate( ContinueWithAttack ), false );
			_stateManager.ShowUI( popupShield );
		}
		else
		{
			ContinueWithAttack( null );
		}
	}

	/// <summary>
	/// Same index mapping as GetResourceType, but returns the district name constants used by
	/// OnAttack and by scout report lookups.
	/// </summary>
	private string GetDistrictNameFromIndex ( int index )
	{
		AttackDistricts dist = (AttackDistricts) index;
		switch ( dist )
		{
			case AttackDistricts.Food:
				return Utilities.DISTRICT_FOOD_PRODUCTION;
			case AttackDistricts.Ore:
				return Utilities.DISTRICT_ORE_PRODUCTION;
			case AttackDistricts.Stone:
				return Utilities.DISTRICT_STONE_PRODUCTION;
			case AttackDistricts.Timber:
				return Utilities.DISTRICT_TIMBER_PRODUCTION;
			case AttackDistricts.Keep:
					break;
		}

		return Utilities.DISTRICT_KEEP;
	}

	/// <summary>
	/// One-time wiring of child widgets and listeners; the per-visit state is reset later in
	/// InitUIFromCache and ShowUI.
	/// </summary>
	protected override void Awoken ()
	{
		base.Awoken();

		_stateManager = ClientSingleton.Instance.UIStateManager;

		_scoutingPrefab = _scoutingPrefabInstantiator.InstantiatePrefab<ScoutingPrefabHolder>();
		UIEventListener.Get( _scoutingPrefab.SendScoutButton.gameObject ).onClick += HandleScoutClick;
		// Removing before adding keeps at most one ToggleScoutInfo subscription if this runs
		// again.
		_scoutingPrefab.ShowScoutInfoButton.onStateChange -= ToggleScoutInfo;
		_scoutingPrefab.ShowScoutInfoButton.onStateChange += ToggleScoutInfo;

		for (int i = 0; i < (int) AttackDistricts.Count; ++i)
		{
			_scoutReports.Add( _scoutReportInstantiators[i].InstantiatePrefab<DistrictScoutInfo>() );
			_scoutReports[i].SetDistrict( GetResourceType( i ) );
		}

		_commanderSelection = _commanderSelectionWidget.InstantiatePrefab<CommanderSelection>();
		_commanderSelection.OnValueChangedCallback += OnCommanderSelected;

		for( int i = 0; i < (int)AttackDistricts.Count; i++ )
		{
			UIEventListener temp = _districtColliders[i];
			// Each handler looks its index up from the sender object, so it does not rely on the
			// loop variable captured by the closure.
			temp.onHover += ( delegate(GameObject go, bool state)
			{
				int index = _districtColliders.FindIndex(obj => obj.gameObject == go);
				OnDistrictHover( index, state);
			});

			temp.onClick += ( delegate(GameObject go)
			{
					int index = _districtColliders.FindIndex(obj => obj.gameObject == go);
					OnDistrictClick( index );
			});
		}

		// With no district selected, Validate shows this button in place of attack, and it only
		// replays the district glow as a hint.
		_selectButton.onClick +=  (go) =>
		{
			LightupDistricts();
		};

		_attackButton.onClick += AttackPressed;

		// The mediator must exist before the insure button's click handler can use it.
		InitMediator();

		_insureButton = _premiumButtonHolder.InstantiatePrefab<PremiumButton>();
		// Starts hidden with a cost of 0; Validate sets the real cost and visibility once a
		// commander is picked.
		_insureButton.PremiumValue = 0;
		_insureButton.PremiumButtonType = PremiumButton.ButtonType.Premium;
		_insureButton.OnClick += ( go ) =>
		{
			// The mediator is null after ReturnUIToCache until InitMediator runs again, so the
			// click is ignored in that window.
			if ( _attackPlayerScreenMediator != null )
			{
				_attackPlayerScreenMediator.InsureStreak( _selectedCommanderId,
					new CallbackContainer<int>( SuccessInsuredCommander, FailedInsuredCommander ) );
			}
		};
		_insureButton.gameObject.SetActive( false );
		_insuredLabel.gameObject.SetActive( false );
		_insureLabel.gameObject.SetActive( false );

		_closeButton.onClick += (go) =>
		{
			_stateManager.HideUI( gameObject );
		};

	}

	/// <summary>
	/// Success and failure both re-enable the insure button and re-run Validate so the insured
	/// label reflects the commander's current state.
	/// </summary>
	void SuccessInsuredCommander( int commanderId )
	{
		_insureButton.ResetButton();
		Validate();
	}

	void FailedInsuredCommander( GSError error )
	{
		_insureButton.ResetButton();
		Validate();
	}

	/// <summary>
	/// Plays the open or close sound and reveals or hides all five district reports together.
	/// </summary>
	private void ToggleScoutInfo( bool state, RadioButton button )
	{
		if ( state )
			ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset( "sfx/info_appear_01", typeof(AudioClip) ) as AudioClip);
		else
			ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset( "sfx/info_disappear_01", typeof(AudioClip) ) as AudioClip);

		for ( int i = 0; i < (int) AttackDistricts.Count; ++i )
		{
			_scoutReports[i].Reveal( state );
		}
	}

	/// <summary>
	/// Hovering the keep is ignored while nothing is selected, because the keep cannot be chosen
	/// first.
	/// </summary>
	private void OnDistrictHover( int index, bool state )
	{
		if ( index == (int)AttackDistricts.Keep && _selectedDistricts.Count == 0 )
			return;

		if ( state )
		{
			if ( !_hoverDistricts.Contains( index ) )
				_hoverDistricts.Add( index );
		}
		else
		{
			if ( _hoverDistricts.Contains( index ) )
				_hoverDistricts.Remove( index );
		}

	}

	bool _inInitialSequence = false;
	float _inInitialSequenceDelay = 0f;

	/// <summary>
	/// Restarts the glow sequence that Update runs: after delay seconds, every district glows for
	/// _inInitialSequenceLength seconds.
	/// </summary>
	private void LightupDistricts(float delay = 0f)
	{
		_inInitialSequenceDelay = delay;
		_shownTime = Time.time;
		_inInitialSequence = true;
	}

	/// <summary>
	/// Toggles one district in the selection. The keep can be added only after a resource district,
	/// and it is dropped again when it would be left alone.
	/// </summary>
	private void OnDistrictClick( int index )
	{
		// Clicks on a shielded target are ignored; InitUIFromCache also disables the colliders in
		// that case.
		if ( _targetShielded )
			return;

		if ( index == (int)AttackDistricts.Keep && _selectedDistricts.Count == 0 )
		{
			ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset( "sfx/selection_denied", typeof(AudioClip) ) as AudioClip);
			// Rejects a keep-first click with a denied sound and flashes the districts to point
			// the player at the resource districts.
			LightupDistricts();
			return;
		}

		bool wasSelected = _selectedDistricts.Contains(index);
		if ( !wasSelected )
		{
			if ( !_selectedDistricts.Contains( index ) )
			{
				_selectedDistricts.Add(index);
				ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset( "sfx/attack_choose_district_02", typeof(AudioClip) ) as AudioClip);

			}
		}
		else
		{
			if ( _selectedDistricts.Contains( index ) )
			{
				_selectedDistricts.Remove( index );
				ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset( "sfx/attack_deselect_district_01", typeof(AudioClip) ) as AudioClip);
			}

			// Example: with Ore and Keep selected ([0, 4]), deselecting Ore leaves [4], so Keep is
			// removed too and the list becomes empty.
			if ( _selectedDistricts.Count == 1 && _selectedDistricts.Contains((int)AttackDistricts.Keep ) )
			{
				_selectedDistricts.Remove( (int)AttackDistricts.Keep );

				if ( _keepFogMesh != null )
					StartCoroutine( TweenDistrictGlow( _keepFogMesh, Color.black, true, 1f ) );

				_districtPads[ (int)AttackDistricts.Keep ].DistrictEnabled = false;
			}
		}

		// Validate runs before the pads are updated, so the attack and select buttons follow the
		// new selection.
		Validate();
		_districtPads[ index ].DistrictEnabled = _selectedDistricts.Contains( index );
		// Each resource pad mirrors whether the keep is enabled.
		for ( int i = 0; i < (int)AttackDistricts.Keep; ++i )
			_districtPads[ i ].KeepEnabled = _districtPads[ (int)AttackDistricts.Keep ].DistrictEnabled;

		UpdateBattleRatingPotential( _haveBattleRatingDelta && _districtPads[ (int)AttackDistricts.Keep ].DistrictEnabled );
	}

	/// <summary>
	/// Moves alpha toward maxAlpha or 0 at 3 units per second, one step per frame; from 0 a fade-in
	/// to 1 takes about a third of a second.
	/// </summary>
	IEnumerator TweenAlpha( UISprite sprite, bool fadeIn, float maxAlpha )
	{
		float fadespeed = 3f;

		if ( fadeIn )
		{
			while ( sprite.alpha < maxAlpha )
			{
				sprite.alpha = Mathf.Min( sprite.alpha + Time.deltaTime * fadespeed, maxAlpha );
				yield return null;
			}
		}
		else
		{
			while ( sprite.alpha > 0f )
			{
				sprite.alpha = Mathf.Max( sprite.alpha - Time.deltaTime * fadespeed, 0f );
				yield return null;
			}
		}
	}

	/// <summary>
	/// Runs the same per-frame alpha fade as TweenAlpha at 3 units per second.
	/// </summary>
	IEnumerator TweenDistrictGlow( UISprite sprite, Color c, bool fadeIn, float maxAlpha )
	{
		float colorChange = 0.5f;

		c *= colorChange;

		float fadespeed = 3f;

		if ( fadeIn )
		{
			while ( sprite.alpha < maxAlpha )
			{
				sprite.alpha = Mathf.Min( sprite.alpha + Time.deltaTime * fadespeed, maxAlpha );
				yield return null;
			}
		}
		else
		{
			while ( sprite.alpha > 0f )
			{
				sprite.alpha = Mathf.Max( sprite.alpha - Time.deltaTime * fadespeed, 0f );
				yield return null;
			}
		}
	}

	/// <summary>
	/// Builds the mediator only when none exists, so repeated calls from Awoken, InitUIFromCache
	/// and ShowUI share a single instance.
	/// </summary>
	private void InitMediator()
	{
		if ( _mediator == null )
		{
			_mediator = new AttackPlayerScreenMediator( this );
			_attackPlayerScreenMediator = (AttackPlayerScreenMediator)_mediator;
			// UpdateInterval is set to 1 second on the base class.
			UpdateInterval = 1f;
		}
	}

	protected void DestroyMediator()
	{
		// The typed reference is cleared along with the base mediator, so the next InitMediator
		// builds a new one.
		_attackPlayerScreenMediator = null;
		RemoveMediator();
	}
	/// <summary>
	/// When the player cannot afford the scout, the button's network activity is ended at once so
	/// it does not stay waiting; otherwise SendScoutComplete ends it later.
	/// </summary>
	private void HandleScoutClick(GameObject go)
	{
		if ( _canAffordToScout )
			_attackPlayerScreenMediator.SendScout( TargetKingdomId );
		else
			_scoutingPrefab.SendScoutButton.OnNetworkActivityComplete();
	}

	/// <summary>
	/// A null report hides all scouting UI, as InitUIFromCache does for a new target; a non-null
	/// report fills each district from the report by district name.
	/// </summary>
	public void ScoutInfoUpdated( ScoutReportData report )
	{
		if ( report != null )
		{
			_scoutingPrefab.LastScoutedLabel.gameObject.SetActive( true );

			_scoutingPrefab.WasDetectedLabel.gameObject.SetActive( true );
			_scoutingPrefab.WasDetectedLabel.text = L10NUtils.Localize( report.Spotted ? "attack_screen_scout_detected" : "attack_screen_scout_undetected" );

			_scoutingPrefab.ShowScoutInfoButton.gameObject.SetActive( true );

			for ( int i = 0; i < (int) AttackDistricts.Count; ++i )
			{
				_scoutReports[i].SetData( report.GetDistrictScoutInfo(GetDistrictNameFromIndex(i)) );
			}

			// Opens the reports automatically only if they are closed and more than one second has
			// passed since ShowUI recorded _openTime; otherwise the toggle is set unchecked.
			if ( _scoutReports[0].IsOpen == false && Time.time > _openTime + 1f )
			{
				_scoutingPrefab.ShowScoutInfoButton.isChecked = true;
				ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset( "sfx/info_appear_01", typeof(AudioClip) ) as AudioClip);
			}
			else
			{
				_scoutingPrefab.ShowScoutInfoButton.isChecked = false;
			}
		}
		else
		{
			for ( int i = 0; i < (int) AttackDistricts.Count; ++i )
			{
				_scoutReports[i].HideImmediate();
			}

			_scoutingPrefab.LastScoutedLabel.gameObject.SetActive( false );
			_scoutingPrefab.WasDetectedLabel.gameObject.SetActive( false );

			_scoutingPrefab.ShowScoutInfoButton.gameObject.SetActive( false );
		}
	}

	public void UpdateScoutTime( long millisecondsSinceLastScout )
	{
		_scoutingPrefab.LastScoutedLabel.text = string.Format( L10NUtils.Localize( "last_scouted_at"), L10NUtils.LocalizeTimeToTwoDegrees( millisecondsSinceLastScout ) );
	}

	/// <summary>
	/// Re-enables the scout button, which ShowUI disabled, and shows either the detection chance or
	/// a no-resources message.
	/// </summary>
	public void UpdateCanAffordScout( int silverCost, Belvevik.Kotr.Model.Resources kingdomResources, int chanceOfSpot )
	{
		_scoutingPrefab.SendScoutButton.SetState( UINetworkImageButton.State.kNormal );

		// Equal amounts count as affordable: a cost of 500 with 500 silver allows scouting.
		_canAffordToScout = silverCost <= kingdomResources.Silver;
		_scoutingPrefab.SendScoutButton._label.text = L10NUtils.LocalizeNumber( silverCost );

		if ( _canAffordToScout )
		{
			_scoutingPrefab.DetectionChanceLabel.text = string.Format( L10NUtils.Localize( "scout_spot_chance" ), L10NUtils.LocalizeNumber( chanceOfSpot ) );
			_scoutingPrefab.DetectionChanceLabel.color = Utilities.KOTR_Light_Grey_For_Attack_Screen;
			_scoutingPrefab.SendScoutButton._label.color = Color.white;
		}
		else
		{
			_scoutingPrefab.DetectionChanceLabel.text = L10NUtils.Localize( "cannot_scout_no_resources" );
			_scoutingPrefab.DetectionChanceLabel.color = Utilities.KOTR_Red_Color;
			_scoutingPrefab.SendScoutButton._label.color = Utilities.KOTR_Red_Color_On_Light;
		}
	}

	private void OnCommanderSelected( int commanderId )
	{
		_selectedCommanderId = commanderId;
		Validate();
	}

	/// <summary>
	/// Fades each district's hover glow. During the lit-up sequence it raises every glow at 1 unit
	/// per second and never lowers any; outside it, hovered glows rise and the rest fall at 3 units
	/// per second.
	/// </summary>
	void Update()
	{
		bool drawAll = false;
		if ( _inInitialSequence )
		{
			float temp = Time.time - _shownTime;

			// Example after ShowUI, with a delay of 1 and a length of 1: for up to 1 second
			// nothing is lit, from 1 to 2 seconds every district is lit, and after 2 seconds the
			// sequence ends.
			if ( temp > _inInitialSequenceDelay + _inInitialSequenceLength )
			{
				_inInitialSequence = false;
				// can't break because we need some code to run below
			}
			else if ( temp > _inInitialSequenceDelay )
			{
				drawAll = true;
			}
		}

		float fadeSpeed = _inInitialSequence ? 1f : 3f;
		for ( int i = 0; i < (int)AttackDistricts.Count; ++i )
		{

			if ( drawAll || _hoverDistricts.Contains( i ) )
			{
				// The keep never glows during the sequence, and never glows while nothing is
				// selected.
				if ( i == (int)AttackDistricts.Keep && ( _inInitialSequence || _selectedDistricts.Count == 0 ))
					continue;

				float currAlpha = _hoverGlowSprites[i].alpha;
				currAlpha = Mathf.Min( currAlpha + Time.deltaTime * fadeSpeed, _maxGlowSpriteAlpha );
				_hoverGlowSprites[i].alpha = currAlpha;
			}
			else if ( !_inInitialSequence )
			{
				float currAlpha = _hoverGlowSprites[i].alpha;
				currAlpha = Mathf.Max( currAlpha - Time.deltaTime * fadeSpeed, 0 );
				_hoverGlowSprites[i].alpha = currAlpha;
			}
		}
	}

	/// <summary>
	/// Upper limit for the hover glow alpha in Update.
	/// </summary>
	float _maxGlowSpriteAlpha = 1f;

	/// <summary>
	/// Recomputes every button, label and icon from the chosen commander, the target flags and the
	/// district selection; it must run after any of these change.
	/// </summary>
	private void Validate()
	{
		bool valid = true;

		// check the commander
		CommanderData selectedCommander = null;
		// Any id of -1 or below means no commander has been picked.
		if ( _selectedCommanderId <= -1 )
			valid = false;
		else
		{
			selectedCommander = CommanderService.GetCommander( _selectedCommanderId );
			if ( selectedCommander == null )
				valid = false;
			else
			{
				_errorHolder.SetActive( !selectedCommander.CanAttack );
			}
		}

		if ( valid && selectedCommander != null )
		{
			_errorHolder.SetActive( !selectedCommander.CanAttack );
			bool isInCurrentStreak = selectedCommander.IsInCurrentStreak( TargetKingdomId );
			_killStreakPossibleIcon.SetActive( !isInCurrentStreak );
			_killStreakNotPossibleIcon.SetActive( isInCurrentStreak );

			bool isInsured = selectedCommander.Commander.IsKillStreakInsured;
			var insureCost = MilitaryService.GetKillStreakInsuranceCost( selectedCommander.KillStreak );
			_insuredLabel.gameObject.SetActive( isInsured );
			// The insure offer shows only for an uninsured commander whose current streak has a
			// cost above 0.
			_insureLabel.gameObject.SetActive( ( !isInsured ) && ( insureCost > 0 ) );
			_insureButton.gameObject.SetActive( ( !isInsured ) && ( insureCost > 0 ) );
			_insureButton.PremiumValue = insureCost;

			// Attacking needs a commander able to attack, a travel path, a target in level range
			// with PvP allowed, and no shield on the target.
			bool canDoAttack = selectedCommander.CanAttack && _travelPath != null && _inLevelRange && _pvpOnTargetAllowed && !_targetShielded;
			if ( canDoAttack )
			{
				// Travel time is computed from the path's point count as a resource raid.
				_travelTime.text = L10NUtils.LocalizeTimeToTwoDegrees( selectedCommander.TravelTimeMiliseconds( _travelPath.Points.Count, BType.RAID, ConquerableType.Resource ) );
				// With districts chosen the attack button shows; with none the select button shows
				// in its place.
				if (_selectedDistricts.Count > 0)
				{
					_attackButton.gameObject.SetActive( selectedCommander.CanAttack );
					_selectButton.gameObject.SetActive( false );
				}
				else
				{
					_selectButton.gameObject.SetActive( true );
					_attackButton.gameObject.SetActive( false );
				}
			}
			else
			{
				_selectButton.gameObject.SetActive( false );
				_attackButton.gameObject.SetActive( false );
			}
		}
		else
		{
			_errorHolder.SetActive( true );
			_insuredLabel.gameObject.SetActive( false );
			_insureLabel.gameObject.SetActive( false );
			_insureButton.gameObject.SetActive( false );
			_selectButton.gameObject.SetActive( false );
			_attackButton.gameObject.SetActive( false );
		}

		// keep border coloured
		if ( _selectedDistricts.Count > 0 )
		{
			StartCoroutine( TweenAlpha( _keepUnselected, false, 1f ) );

			if ( _keepFogMesh != null && _keepFogMesh.alpha > 0 )
			{
				StartCoroutine( TweenDistrictGlow( _keepFogMesh, Color.black, false, 1f ) );
			}

		}
		else
		{
			StartCoroutine( TweenAlpha( _keepUnselected, true, 1f ) );

			// The fog fade starts only from full transparency or full opacity, so a fade already
			// partway through is not restarted.
			if ( _keepFogMesh != null && _keepFogMesh.alpha == 0 )
			{
				StartCoroutine( TweenDistrictGlow( _keepFogMesh, Color.black, true, 1f ) );
			}
		}
	}

	private IEnumerator ShowStartAnimation()
	{
		for ( int i = 0; i < (int)AttackDistricts.Keep; ++i )
		{
			_districtPads[i].DistrictEnabled = true;
			yield return new WaitForSeconds( 0.3f );

			_districtPads[i].DistrictEnabled = false;
			yield return new WaitForSeconds( 0.1f );
		}
	}

	/// <summary>
	/// implementing IUIManaged
	/// </summary>

	float _shownTime;
	float _inInitialSequenceLength = 1f; //how long the district glow lasts when first showing
	/// <summary>
	/// Called when a scout request finishes, to return the scout button from its waiting state.
	/// </summary>
	public void SendScoutComplete()
	{
		_scoutingPrefab.SendScoutButton.OnNetworkActivityComplete();
	}

	/// <summary>
	/// Time at which ShowUI ran; ScoutInfoUpdated compares against it.
	/// </summary>
	float _openTime;
	/// <summary>
	/// Reads the target's arguments by ArgumentType position and resets scouting UI for the new
	/// target. With fewer than three arguments it logs and returns, keeping the previous target's
	/// state.
	/// </summary>
	public void InitUIFromCache( params object[] args )
	{
		if ( args.Length < 3 )
		{
			Belvevik.Lumberjack.Logger.LogUi( LogLevel.WARN, string.Format( "InitUIFromCache for ScoutingScreen requires all the args describing the target Kingdom to open" ) );
			return;
		}
		for ( int i = 0; i < (int) AttackDistricts.Count; ++i )
		{
			_scoutReports[i].Reset();
		}
		// ToggleScoutInfo is unhooked while the toggle is unchecked so that reset does not run it,
		// then hooked back.
		_scoutingPrefab.ShowScoutInfoButton.onStateChange -= ToggleScoutInfo;
		_scoutingPrefab.ShowScoutInfoButton.isChecked = false;
		_scoutingPrefab.ShowScoutInfoButton.onStateChange += ToggleScoutInfo;

		_worldMapManager = (WorldMapManager)args[(int)ArgumentType.EXPLORE_MAP];
		// targetToOpen is not necessary any longer because Cities/Outposts/Keeps are different ui's now
		string kingdomId = (string)args[ (int)ArgumentType.KINGDOM_ID ];
		string kingdomName = (string)args[ (int)ArgumentType.KINGDOM_NAME ];
		AllianceInfo = (AllianceInfo)args[ (int)ArgumentType.KINGDOM_ALLIANCE_INFO ];
		// Unboxing casts; a null or differently typed value in any of these slots throws here.
		_inLevelRange = (bool)args[ (int)ArgumentType.KINGDOM_LEVEL ];
		_pvpOnTargetAllowed = (bool)args[ (int)ArgumentType.KINGDOM_PVP_ALLOWED ];
		_travelPath = (TravelPath)args[ (int)ArgumentType.KINGDOM_TRAVEL_PATH ];
		_targetShielded = (bool)args[ (int)ArgumentType.KINGDOM_SHIELDED ];
		string allianceName = string.Empty;
		Color allianceColour = Color.white;
		if ( AllianceInfo == null )
		{
			allianceName = L10NUtils.Localize( "chatscreen_sub_no_alliance" );
			allianceColour = Utilities.KOTR_Grey_Color;
		}
		else
		{
			allianceName = AllianceInfo.Name;
			// The alliance name is coloured according to whether the local player belongs to that
			// alliance.
			allianceColour = AllianceInfo.ContainsPlayer() ? Utilities.KOTR_Alliance_Own_Color : Utilities.KOTR_Alliance_Other_Color;
		}
		SetTarget( kingdomId, kingdomName, allianceName, allianceColour );

		// Clears any scouting report left over from the previous target.
		ScoutInfoUpdated( null );
		InitMediator();

		for ( int i = 0; i < (int) AttackDistricts.Count; ++i )
		{
			// Colliders of a shielded target are switched off, so its districts cannot be hovered
			// or clicked.
			_districtColliders[i].gameObject.SetActive( _targetShielded == false );
		}
	}

	/// <summary>
	/// Sets the target id, the name labels and the sigil; TargetKingdomId is read later by
	/// scouting, Validate and OnAttack.
	/// </summary>
	public void SetTarget( string kingdomId, string kingdomName, string allianceName, Color allianceColour )
	{
		TargetKingdomId = kingdomId;
		_playerName.text = kingdomName;
		_allianceName.text = allianceName;
		_allianceName.color = allianceColour;
		_sigil.SetupSigilOwner( kingdomId, kingdomName, true );
	}

	/// <summary>
	/// Returns every district to unselected: the rating is hidden, the keep border is shown at full
	/// alpha, and reports and pads are reset before the selection list is cleared.
	/// </summary>
	private void ForceDistrictsInactive()
	{
		UpdateBattleRatingPotential( false );
		_keepUnselected.gameObject.SetActive( true );
		_keepUnselected.alpha = 1f;
		for ( int i = 0; i < (int)AttackDistricts.Count; ++i )
		{
			_scoutReports[i].Reset();
			_districtPads[ i ].ForceInactive();
			_districtPads[i].DistrictEnabled = false;
		}

		_selectedDistricts.Clear();
	}

	/// <summary>
	/// Resets the screen for a new visit, then asks the mediator for the battle rating change and a
	/// refresh, and fills the commander picker from the roster.
	/// </summary>
	public void ShowUI(OnAnimationCompleted callback)
	{
		_haveBattleRatingDelta = false;

		ForceDistrictsInactive();
		// The one-second delay makes the district glow start a moment after the screen opens.
		LightupDistricts(1f);

		InitMediator();
		_attackPlayerScreenMediator.RequestBattleRatingDetaValue( TargetKingdomId );

		_openTime = Time.time;

		List<CommanderData> commanderList = new List<CommanderData>();
		List<CommanderRosterSlot> commanderRoster = CommanderService.GetCommanderRoster();

		foreach ( CommanderRosterSlot crs in commanderRoster )
		{
			// Only occupied roster slots with a positive commander id are offered.
			if ( !crs.IsEmpty && crs.CommanderId > 0 )
			{
				commanderList.Add( CommanderService.GetCommander( crs.CommanderId ) );
			}
		}

		_commanderSelection.Setup( commanderList, -1 );

		// Disabled until UpdateCanAffordScout sets it back to normal.
		_scoutingPrefab.SendScoutButton.SetState( UINetworkImageButton.State.kDisabled );
		_attackPlayerScreenMediator.ManualRefresh();

		// With an empty roster the picker is hidden, and dismissing the alert closes this screen.
		if ( CommanderService.IsRosterEmpty() ) {
			_commanderSelection.gameObject.SetActive( false );
			Utilities.ShowAlert( Alert.AlertType.confirmOnly, L10NUtils.Localize( "error_empty_roster_title" ), L10NUtils.Localize( "error_empty_roster_body" ), ( Alert.Action action ) => {
				ClientSingleton.Instance.UIStateManager.HideUI( gameObject );
			} );
		} else {
			_commanderSelection.gameObject.SetActive( true );
		}
	}

	/// <summary>
	/// Clears the district state on hide and notifies SecondaryHideCallback, passing null.
	/// </summary>
	public void HideUI(OnAnimationCompleted callback)
	{
		ForceDistrictsInactive();

		if (SecondaryHideCallback != null)
			SecondaryHideCallback( null );
	}

	/// <summary>
	/// Besides clearing districts, drops the mediator; InitUIFromCache or ShowUI builds a new one
	/// on the next use.
	/// </summary>
	public void ReturnUIToCache()
	{
		ForceDistrictsInactive();
		DestroyMediator();
	}

}
