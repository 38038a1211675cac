/*
 * Drives a status row of buttons for the gold chest, shield timer, incoming-attack timer,
 * tournament badge, realm king and realm closing. A StatusDisplayHolderMediator, created in
 * Awoken, feeds data in through UpdateIncomingBattles, UpdateShieldTime, ShowShieldTime and
 * OnTournamentsUpdate, and a coroutine started in Start asks it for tournament data every 20
 * seconds. Those calls only set flags and labels. Update reads them every frame, refreshes the
 * tournament, king and realm-closing labels from the tournament data and the WorldMapManager, and
 * rebuilds the row's layout only when some _showing flag differs from its _wasShowing partner.
 * Start must have registered the row widgets before that layout step means anything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.Shared.Mediators;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using UnityEngine;

public class StatusDisplayHolder : MediatedUi, IUIManaged
{
	private const double LEADERBOARDS_REFRESH_INTERVAL = 60.0;
	[SerializeField]
	private DigitWidgetContainer _containerRow;
	[SerializeField]
	private GameObject _shieldedButton;
	[SerializeField]
	private UIEventListener _shieldListener;
	[SerializeField]
	private UILabel _shieldLabel;
	[SerializeField]
	private GameObject _incomingButton;
	[SerializeField]
	private UIEventListener _incomingListener;
	[SerializeField]
	private UILabel _incomingLabel;
	[SerializeField]
	private GameObject _tournamentsButton;
	[SerializeField]
	private UIEventListener _tournamentListener;
	[SerializeField]
	private UILabel _tournamentLabel;
	[SerializeField]
	private UIImageButton _tournamentImageButton;
	[SerializeField]
	private GameObject _realmKingButton;
	[SerializeField]
	private UIEventListener _realmKingListener;
	[SerializeField]
	private GameObject _realmClosingButton;
	[SerializeField]
	private UIEventListener _realmClosingListener;
	[SerializeField]
	private GameObject _goldChest;
	[SerializeField]
	private UILabel _realmKingName;
	[SerializeField]
	private UILabel _realmClosingLabel;
	[SerializeField]
	private UILabel _realmKingTime;
	[SerializeField]
	private UIFont _treb12;
	[SerializeField]
	private UIFont _treb16;
	/// <summary>
	/// Starts true while its _wasShowing partner starts false, so the first Update sees a
	/// difference and runs the layout step.
	/// </summary>
	private bool _showingGoldOfferChest = true;
	/// <summary>
	/// Each _wasShowing field holds the value last applied by Update's layout step, and each
	/// _showing field holds the wanted value; a layout runs only when a pair differs.
	/// </summary>
	private bool _wasShowingGoldOfferChest;
	private bool _showingShielded;
	private bool _wasShowingShielded;
	private bool _showingIncoming;
	private bool _wasShowingIncoming;
	/// <summary>
	/// The battle with the smallest time till attack from the last non-empty list; an empty list
	/// leaves it unchanged.
	/// </summary>
	private BattleImpl _earliestBattle;
	private bool _showingTournament;
	private bool _wasShowingTournament;
	private bool _showKing;
	private bool _wasShowingKing;
	private bool _wasShowingRealmClosing;
	private bool _showRealmClosing;
	private WorldMapManager _worldManager;
	/// <summary>
	/// Tower owner id seen on the previous frame, so kingdom info is requested only when the owner
	/// changes.
	/// </summary>
	private string _oldKingUserId = string.Empty;
	private IUIStateManager _stateManager;
	private Tournaments _tournaments;
	/// <summary>
	/// Snapshot from the previous OnTournamentsUpdate, compared with the new one to detect a newly
	/// added tournament.
	/// </summary>
	private Tournaments _prevTournaments;
	/// <summary>
	/// PlayerPrefs keys: the id of the tournament last flagged as new, and a flag that the code
	/// reads as 1 for viewed and resets to 0 when the id changes.
	/// </summary>
	private static readonly string NEW_TOURNAMENT_ID_PLAYER_PREF_KEY = "new_tournament_id";
	public static readonly string NEW_TOURNAMENT_VIEWED_PLAYER_PREF_KEY = "new_tournament_viewed";
	private static readonly string NEW_BUBBLE_LOC_KEY = "notification_bubble_new";
	/// <summary>
	/// Padding widget built in Start, shown whenever the shield or incoming button is shown.
	/// </summary>
	private GameObject _shieldIncomingPadding;
	/// <summary>
	/// Reused list of widget and visibility pairs handed to the container row.
	/// </summary>
	private List<DigitWidgetContainer.GameObjectBoolCombo> _activeList = new List<DigitWidgetContainer.GameObjectBoolCombo>();
	/// <summary>
	/// Set when a tournament request goes out and cleared in OnTournamentsUpdate; while it stays
	/// set, the poll sends no new request.
	/// </summary>
	private bool _tournamentRequestInProgress;

	protected override void Awoken()
	{
		_stateManager = ClientSingleton.Instance.UIStateManager;
		// The mediator must exist before Start's coroutine calls RefreshTournamentData, which
		// casts it.
		_mediator = new StatusDisplayHolderMediator(this);
		UpdateInterval = 1.0f;
	}

	/// <summary>
	/// Finds the WorldMapManager by the "MapManager" tag once and caches it. King and realm closing
	/// are exclusive: the king shows unless the map is viewing realm closing, and neither shows
	/// without a manager. This runs in OnEnable and on every Update, so the flags follow the map's
	/// mode.
	/// </summary>
	private void CheckMapManagerGameObject()
	{
		if (_worldManager == null)
		{
			GameObject gameObject = GameObject.FindGameObjectWithTag("MapManager");
			if (gameObject != null)
			{
				_worldManager = gameObject.GetComponent<WorldMapManager>();
			}
		}
		if (_worldManager != null)
		{
			_showKing = (_worldManager != null && !_worldManager.IsViewingRealmClosing());
			_showRealmClosing = (_worldManager != null && _worldManager.IsViewingRealmClosing());
		}
		else
		{
			_showKing = false;
			_showRealmClosing = false;
		}
	}

	private void OnEnable()
	{
		CheckMapManagerGameObject();
	}

	private void Start()
	{
		// Every status widget starts hidden; the layout step in the first Update turns on what is
		// needed.
		_activeList.Clear();
		List<GameObject> list = new List<GameObject>();
		_goldChest.SetActive(false);
		list.Add(_goldChest);
		_shieldedButton.SetActive(false);
		list.Add(_shieldedButton);
		_incomingButton.SetActive(false);
		list.Add(_incomingButton);
		PaddingWidget paddingWidget = Utilities.InstantiatePrefab("PaddingWidget").GetComponent<PaddingWidget>();
		paddingWidget.PaddingWidthHeight = new Vector2(10f, 60f);
		_shieldIncomingPadding = paddingWidget.gameObject;
		_shieldIncomingPadding.SetActive(false);
		list.Add(_shieldIncomingPadding);
		_tournamentsButton.SetActive(false);
		paddingWidget = Utilities.InstantiatePrefab("PaddingWidget").GetComponent<PaddingWidget>();
		paddingWidget.PaddingWidthHeight = new Vector2(10f, 60f);
		_realmKingButton.SetActive(false);
		_realmClosingButton.SetActive(false);
		// Only the gold chest, shield, incoming and padding widgets are laid out by the container,
		// in this order; the tournament, king and closing buttons are toggled directly with
		// SetActive.
		_containerRow.AddWidgetsInOrder(list, true);
		_containerRow.SetWidgetsActive(_activeList, false);
		// Removing each handler before adding it keeps it subscribed at most once from here.
		_realmKingListener.onClick = (UIEventListener.VoidDelegate)Delegate.Remove(_realmKingListener.onClick, new UIEventListener.VoidDelegate(OnRealmKingClick));
		_realmKingListener.onClick = (UIEventListener.VoidDelegate)Delegate.Combine(_realmKingListener.onClick, new UIEventListener.VoidDelegate(OnRealmKingClick));
		_realmClosingListener.onClick = (UIEventListener.VoidDelegate)Delegate.Remove(_realmClosingListener.onClick, new UIEventListener.VoidDelegate(OnRealmCloseClick));
		_realmClosingListener.onClick = (UIEventListener.VoidDelegate)Delegate.Combine(_realmClosingListener.onClick, new UIEventListener.VoidDelegate(OnRealmCloseClick));
		_shieldListener.onClick = (UIEventListener.VoidDelegate)Delegate.Remove(_shieldListener.onClick, new UIEventListener.VoidDelegate(OnShieldClick));
		_shieldListener.onClick = (UIEventListener.VoidDelegate)Delegate.Combine(_shieldListener.onClick, new UIEventListener.VoidDelegate(OnShieldClick));
		_tournamentListener.onClick = (UIEventListener.VoidDelegate)Delegate.Remove(_tournamentListener.onClick, new UIEventListener.VoidDelegate(OnTournamentsClick));
		_tournamentListener.onClick = (UIEventListener.VoidDelegate)Delegate.Combine(_tournamentListener.onClick, new UIEventListener.VoidDelegate(OnTournamentsClick));
		_incomingListener.onClick = (UIEventListener.VoidDelegate)Delegate.Remove(_incomingListener.onClick, new UIEventListener.VoidDelegate(OnIncomingAttackClick));
		_incomingListener.onClick = (UIEventListener.VoidDelegate)Delegate.Combine(_incomingListener.onClick, new UIEventListener.VoidDelegate(OnIncomingAttackClick));
		// The first tournament request goes out at once, then one every 20 seconds.
		StartCoroutine(PollTournamentChanges());
	}

	/// <summary>
	/// Skips a round while an earlier request has not been answered by OnTournamentsUpdate.
	/// </summary>
	private IEnumerator PollTournamentChanges()
	{
		while (true)
		{
			if (!_tournamentRequestInProgress)
			{
				RefreshTournamentData();
			}
			yield return new WaitForSeconds(20f);
		}
	}

	private void RefreshTournamentData()
	{
		// The flag is set before the call, so a reply that arrives during the call still clears it
		// afterwards.
		_tournamentRequestInProgress = true;
		(_mediator as StatusDisplayHolderMediator).RefreshTournamentData();
	}

	private void OnRealmKingClick(GameObject go)
	{
		// Centres the map on the big tower tile; does nothing without a manager, a tower click or
		// a tile.
		if (_worldManager != null)
		{
			if (_worldManager.GetTowerClick() != null && _worldManager.GetTowerClick()._bigTowerTile != null)
			{
				ClientSingleton.ShowMapPoint(_worldManager.GetTowerClick()._bigTowerTile.Point);
			}
		}
	}

	private void OnRealmCloseClick(GameObject go)
	{
		GameObject go2 = _stateManager.InstantiateUI("RealmClosingScreen");
		_stateManager.ShowUI(go2);
	}

	private void OnShieldClick(GameObject go)
	{
	}

	private void OnTournamentsClick(GameObject go)
	{
		LeaderboardsScreen.LeaderboardsScreenArgs leaderboardsScreenArgs = new LeaderboardsScreen.LeaderboardsScreenArgs();
		leaderboardsScreenArgs.mode = LeaderboardsScreen.CurrentViewMode.TOURNAMENT;
		GameObject go2 = _stateManager.InstantiateUI("LeaderboardsScreen", leaderboardsScreenArgs);
		_stateManager.ShowUI(go2);
	}

	/// <summary>
	/// Does nothing until a battle is known. With an empty roster it shows an alert instead of
	/// opening the defenses screen with argument 1.
	/// </summary>
	private void OnIncomingAttackClick(GameObject go)
	{
		if (_earliestBattle != null)
		{
			if (CommanderService.IsRosterEmpty())
			{
				Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("error_empty_roster_title"), L10NUtils.Localize("error_empty_roster_body"), 0L);
				return;
			}
			GameObject go2 = _stateManager.InstantiateUI("DefensesScreen", 1);
			ClientSingleton.Instance.UIStateManager.ShowUI(go2);
		}
	}

	/// <summary>
	/// Picks the battle with the smallest GetTimeTillAttack. The strict comparison keeps the first
	/// of equal times, so for times 50, 30, 30 the second battle is chosen and the label shows 30.
	/// An empty list only clears the flag and leaves the label alone.
	/// </summary>
	public void UpdateIncomingBattles(List<BattleImpl> battles)
	{
		_showingIncoming = (battles.Count > 0);
		if (_showingIncoming)
		{
			long earliestTimeTillAttack = long.MaxValue;
			foreach (BattleImpl battle in battles)
			{
				long timeTillAttack = battle.GetTimeTillAttack();
				if (timeTillAttack < earliestTimeTillAttack)
				{
					earliestTimeTillAttack = timeTillAttack;
					_earliestBattle = battle;
				}
			}
			_incomingLabel.text = L10NUtils.LocalizeTimeToTwoDegrees(earliestTimeTillAttack);
		}
	}

	/// <summary>
	/// Only sets the text; ShowShieldTime decides visibility.
	/// </summary>
	public void UpdateShieldTime(long timeLeftMilliseconds)
	{
		_shieldLabel.text = L10NUtils.LocalizeTimeToTwoDegrees(timeLeftMilliseconds);
	}

	public void ShowShieldTime(bool show)
	{
		_showingShielded = show;
	}

	/// <summary>
	/// Moves the old snapshot to _prevTournaments, clears the pending flag, and shows the badge
	/// only when at least one tournament is active. Only the first active tournament drives the
	/// label.
	/// </summary>
	public void OnTournamentsUpdate(Tournaments tournaments)
	{
		_prevTournaments = _tournaments;
		_tournamentRequestInProgress = false;
		_tournaments = tournaments;
		_showingTournament = (_tournaments != null && _tournaments.GetActiveTournaments().Count > 0);
		if (_showingTournament)
		{
			List<Tournament> activeTournaments = _tournaments.GetActiveTournaments();
			if (activeTournaments.Count > 0)
			{
				Tournament tournament = activeTournaments[0];
				string storedTournamentId = (!PlayerPrefs.HasKey(NEW_TOURNAMENT_ID_PLAYER_PREF_KEY)) ? string.Empty : PlayerPrefs.GetString(NEW_TOURNAMENT_ID_PLAYER_PREF_KEY);
				int viewed = (!PlayerPrefs.HasKey(NEW_TOURNAMENT_VIEWED_PLAYER_PREF_KEY)) ? 0 : PlayerPrefs.GetInt(NEW_TOURNAMENT_VIEWED_PLAYER_PREF_KEY);
				bool hasNewTournament = _prevTournaments != null && _tournaments.HasNewTournament(_prevTournaments);
				// The label counts as new when the snapshot comparison finds a new tournament or
				// the stored id differs from the first tournament's id. On the first call, with no
				// previous snapshot and no stored key, "" differs from the id, so the id is saved,
				// viewed is reset to 0 and the bubble shows.
				if (hasNewTournament || !storedTournamentId.Equals(tournament.Id))
				{
					if (!storedTournamentId.Equals(tournament.Id))
					{
						PlayerPrefs.SetString(NEW_TOURNAMENT_ID_PLAYER_PREF_KEY, tournament.Id);
						PlayerPrefs.SetInt(NEW_TOURNAMENT_VIEWED_PLAYER_PREF_KEY, 0);
						PlayerPrefs.Save();
					}
					_tournamentLabel.font = _treb16;
					_tournamentLabel.text = L10NUtils.Localize(NEW_BUBBLE_LOC_KEY);
					// Pulses the label from scale 1 to 1.1 and back, five ping-pongs, with the
					// larger font and the yellow color.
					TweenScale tweenScale = TweenScale.Begin(_tournamentLabel.gameObject, 1f, new Vector3(1.1f, 1.1f, 1f));
					tweenScale.from = Vector3.one;
					tweenScale.to = new Vector3(1.1f, 1.1f, 1f);
					tweenScale.method = UITweener.Method.EaseInOut;
					tweenScale.style = UITweener.Style.PingPongCount;
					tweenScale.pingPongCount = 5;
					_tournamentLabel.color = Utilities.KOTR_Yellow_Color;
				}
				else if (viewed == 1)
				{
					TweenScale component = _tournamentLabel.gameObject.GetComponent<TweenScale>();
					if (component != null)
					{
						component.style = UITweener.Style.Once;
						component.Reset();
					}
					_tournamentLabel.color = Color.white;
					if (tournament.TimeInfo.RunningMode == TournamentRunningMode.ANNOUNCING)
					{
						_tournamentLabel.text = L10NUtils.LocalizeTimeToTwoDegrees(tournament.TimeInfo.TimeRemaining);
						_tournamentLabel.font = _treb12;
					}
					else if (tournament.TimeInfo.RunningMode == TournamentRunningMode.RUNNING)
					{
						_tournamentLabel.text = L10NUtils.Localize(NEW_BUBBLE_LOC_KEY);
						_tournamentLabel.font = _treb16;
					}
				}
				_tournamentImageButton.target.spriteName = string.Format("tournament_badge_{0}", tournament.Icon);
				// Clears the stored id when it names a tournament that is no longer in the list.
				// This uses the id read at the start of the call.
				if (!string.IsNullOrEmpty(storedTournamentId) && !_tournaments.ContainsTournament(storedTournamentId))
				{
					PlayerPrefs.SetString(NEW_TOURNAMENT_ID_PLAYER_PREF_KEY, string.Empty);
					PlayerPrefs.Save();
				}
			}
		}
		else
		{
			// With no active tournament the label shows "-"; Update also skips the tournament step
			// in this case.
			_tournamentLabel.text = "-";
			_tournamentLabel.color = Color.white;
		}
	}

	private void Update()
	{
		CheckMapManagerGameObject();
		// Only a viewed tournament is refreshed per frame. The countdown ticks while announcing,
		// and in running mode the bubble text is set once, since the text comparison stops it
		// being reassigned every frame.
		if (_showingTournament)
		{
			List<Tournament> activeTournaments = _tournaments.GetActiveTournaments();
			if (activeTournaments.Count > 0)
			{
				int viewed = (!PlayerPrefs.HasKey(NEW_TOURNAMENT_VIEWED_PLAYER_PREF_KEY)) ? 0 : PlayerPrefs.GetInt(NEW_TOURNAMENT_VIEWED_PLAYER_PREF_KEY);
				Tournament tournament = activeTournaments[0];
				if (viewed == 1)
				{
					if (tournament.TimeInfo.RunningMode == TournamentRunningMode.ANNOUNCING)
					{
						_tournamentLabel.text = L10NUtils.LocalizeTimeToTwoDegrees(tournament.TimeInfo.TimeRemaining);
					}
					else if (tournament.TimeInfo.RunningMode == TournamentRunningMode.RUNNING && !_tournamentLabel.text.Equals(L10NUtils.Localize(NEW_BUBBLE_LOC_KEY)))
					{
						_tournamentLabel.text = L10NUtils.Localize(NEW_BUBBLE_LOC_KEY);
						_tournamentLabel.color = Color.white;
					}
					_tournamentImageButton.target.spriteName = string.Format("tournament_badge_{0}", tournament.Icon);
				}
			}
		}
		if ((bool)_worldManager)
		{
			if (_showKing)
			{
				// Returning here also skips the layout step below, so row visibility waits until
				// the tower tile exists.
				if (_worldManager.GetTowerClick()._bigTowerTile == null)
				{
					return;
				}
				string userId = _worldManager.GetTowerClick()._bigTowerTile.ConquerableTileData.UserId;
				// No owner: shows the no-king title and "-", and records the empty id so that a
				// later owner triggers a request.
				if (string.IsNullOrEmpty(userId))
				{
					_oldKingUserId = userId;
					_realmKingName.text = L10NUtils.Localize("king_title_no_king");
					_realmKingTime.text = "-";
				}
				else if (_oldKingUserId != userId)
				{
					_oldKingUserId = userId;
					// The reply may arrive after this object's label is gone, so the callback
					// checks both the info and the label.
					_worldManager.RequestKingdomInfo(userId, delegate(string kingId, KingdomInfo info)
					{
						if (info != null && _realmKingName != null)
						{
							_realmKingName.text = string.Format(L10NUtils.Localize("king_title"), info.Name);
						}
					}, false);
					_realmKingTime.text = L10NUtils.LocalizeTimeToSpans(_worldManager.GetTowerClick()._bigTowerTile.ConquerableTileData.OccupyDuration);
				}
				else
				{
					_realmKingTime.text = L10NUtils.LocalizeTimeToSpans(_worldManager.GetTowerClick()._bigTowerTile.ConquerableTileData.OccupyDuration);
				}
			}
			else if (_showRealmClosing)
			{
				_realmClosingLabel.text = string.Format(L10NUtils.Localize("realm_closing_title"), L10NUtils.LocalizeTime(_worldManager.GetViewingRealmTimeRemaining(), false));
			}
		}
		// Gold chest and incoming changes count only while unshielded, because the shield hides
		// the incoming button. For example, while shielded, incoming turning on triggers nothing;
		// when the shield later drops, the shield pair differs and the layout recomputes incoming
		// from the current flag.
		if (((_showingGoldOfferChest != _wasShowingGoldOfferChest || _showingIncoming != _wasShowingIncoming) && !_showingShielded) || _showingShielded != _wasShowingShielded || _showingTournament != _wasShowingTournament || _showKing != _wasShowingKing || _showRealmClosing != _wasShowingRealmClosing)
		{
			bool showIncoming = _showingIncoming && !_showingShielded;
			_activeList.Clear();
			_goldChest.SetActive(_showingGoldOfferChest);
			_activeList.Add(new DigitWidgetContainer.GameObjectBoolCombo(_goldChest, _showingGoldOfferChest));
			_activeList.Add(new DigitWidgetContainer.GameObjectBoolCombo(_shieldedButton, _showingShielded));
			_activeList.Add(new DigitWidgetContainer.GameObjectBoolCombo(_incomingButton, showIncoming));
			// The padding sits beside either timer button, so it shows when either one does.
			_activeList.Add(new DigitWidgetContainer.GameObjectBoolCombo(_shieldIncomingPadding, _showingShielded || showIncoming));
			_tournamentsButton.SetActive(_showingTournament);
			_realmKingButton.SetActive(_showKing);
			_realmClosingButton.SetActive(_showRealmClosing);
			_containerRow.SetWidgetsActive(_activeList, false);
			// These snapshots make the next frame skip the layout unless something changes again.
			_wasShowingGoldOfferChest = _showingGoldOfferChest;
			_wasShowingIncoming = _showingIncoming;
			_wasShowingShielded = _showingShielded;
			_wasShowingTournament = _showingTournament;
			_wasShowingKing = _showKing;
			_wasShowingRealmClosing = _showRealmClosing;
		}
	}

	public void InitUIFromCache(params object[] args)
	{
	}

	public void ShowUI(OnAnimationCompleted callback)
	{
	}

	public void HideUI(OnAnimationCompleted callback)
	{
	}

	public void ReturnUIToCache()
	{
	}
}
