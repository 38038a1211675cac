/*
 * Drives the player leaderboard screen through a two-step request flow. RefreshData asks for the
 * user's own rankings; when they arrive, the player's position on the selected tab decides whether
 * the top three or a full page is fetched first. The leaderboard reply gives the view its rows and
 * the player's position and requests kingdom info for each row. After the top three, it fetches
 * the page around the player. Tab, view mode and realm filter are read from the view each time a
 * request is made.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.View.Mediators;

public class PlayerLevelRankingViewMediator: RankingViewMediator {
	private PlayerLevelRankingView _ui;
	/// <summary>
	/// Set when the top-three request is sent, so the next leaderboard reply asks for the page
	/// around the player instead of resetting the view.
	/// </summary>
	private bool _topThreeRequestInProgress = false;
	/// <summary>
	/// The player's rank on the selected tab from the latest user ranking: -1 before any reply, 0
	/// when unranked or no tab matched.
	/// </summary>
	private int _playerPosition = -1;
	
	/// <summary>
	/// Single-type lists handed to RequestLeaderboard, one per tab.
	/// </summary>
	private List<LeaderboardType> _battleList = new List<LeaderboardType>()
        {LeaderboardType.BATTLE_RATING};
    private List<LeaderboardType> _economyList = new List<LeaderboardType>()
        {LeaderboardType.ECONOMY};
	private List<LeaderboardType> _killsList = new List<LeaderboardType>()
        {LeaderboardType.KILLS};
	private List<LeaderboardType> _militaryList = new List<LeaderboardType>()
        {LeaderboardType.MILITARY};
	
	public PlayerLevelRankingViewMediator( PlayerLevelRankingView ui ):base(){
		_ui = ui;
	}
	
	// Overriden methods
	public override void RegisterEvents()
	{
		base.RegisterEvents();
		LeaderboardsService.AddUserRankingsReponseHandler( OnUserRankingsUpdate );
	}

	public override void RemoveEvents()
	{
		base.RemoveEvents();
		LeaderboardsService.RemoveUserRankingsReponseHandler( OnUserRankingsUpdate );
	}

	 public override void RefreshData()
	{
		RequestUserRankings();
	}

	// Local methods
	void OnUserRankingsUpdate( UserRanking userRanking, bool error ) 
	{	
		if ( error )
		{
			_ui.ResetViewOnError();
		}
		else if(userRanking.RequestType == LeaderboardRequestType.PLAYER)
		{
			// Alliance info is requested only when the player has a non-empty alliance id; the
			// reply goes to OnNewAllianceInfoReceived.
			if(!string.IsNullOrEmpty(SettlementService.GetOurAllianceId()))
			{
				AllianceInfoService.Request(SettlementService.GetOurAllianceId(), OnNewAllianceInfoReceived);
			}
            
			_ui.OnNewUserRanking( userRanking,  SettlementService.GetKingdomName(), SettlementService.GetLevel() );
			
			LeaderboardType selectedTab = _ui.GetSelectedLeaderboardType();
			// Reset to 0 first, so a tab that matches none of the branches below counts as
			// unranked; each branch reads the first entry of its ranking list.
			_playerPosition = 0;
			if (selectedTab == LeaderboardType.BATTLE_RATING) {
				_playerPosition = userRanking.BattleRating[0].Position;
			} else if (selectedTab == LeaderboardType.ECONOMY) {
				_playerPosition = userRanking.Economy[0].Position;
			} else if ( selectedTab == LeaderboardType.MILITARY ) {
				_playerPosition = userRanking.Military[0].Position;
			} else if ( selectedTab == LeaderboardType.KILLS ) {
				_playerPosition = userRanking.Kills[0].Position;
			}
			
			// A ranked player gets the top three first (offset 0, count 3), and
			// OnLeaderboardsUpdate then loads the rest; an unranked player gets a full page from
			// the top at once.
			if ( _playerPosition > 0 ) {
				_topThreeRequestInProgress = true;
				RequestLeaderboardBySelectedTab( 0, 3 );
			}
			else {
				RequestLeaderboardBySelectedTab( 0, _ui.DataSize );
			}
		}
	}

	public void GetMoreLeaderboardData( int position, int count )
	{
		// One is subtracted before the request, so a view position of 51 becomes start offset 50.
		RequestLeaderboardBySelectedTab( position - 1, count );
	}
	
	public void RequestUserRankings()
	{
		LeaderboardsService.GetUserRankings(_ui.ViewMode == LeaderboardsScreen.CurrentViewMode.MY_LEVEL, _ui.GetSelectWidget().IsRealmSelected ? LeaderboardFilterType.REALM : LeaderboardFilterType.INSTANCE);
	}

	public void RequestLeaderboardBySelectedTab( int position = 0, int count = 50 )
	{
		// Battle rating is the fallback when no other tab is selected.
		if( _ui.GetSelectWidget().IsEconomyTabSelected )
		{
			RequestLeaderboard( _economyList, position, count );
		}
		else if( _ui.GetSelectWidget().IsMilitaryTabSelected )
		{
			RequestLeaderboard( _militaryList, position, count );
		}
		else if( _ui.GetSelectWidget().IsKillsTabSelected )
		{
			RequestLeaderboard( _killsList, position, count );
		}
		else
		{
			RequestLeaderboard( _battleList, position, count );
		}
	}
	
	public override void RequestLeaderboard( List<LeaderboardType> typeList, int position = 0, int count = 50 )
	{
		LeaderboardFilterType selectedFilter = _ui.GetSelectWidget().IsRealmSelected ? LeaderboardFilterType.REALM : LeaderboardFilterType.INSTANCE;
		// The realm id typed into the view is converted with RealmIdToServerId, and my-level mode
		// and realm-or-instance filter are read at request time.
		LeaderboardsService.GetLeaderboard( typeList, LeaderboardRequestType.PLAYER, RealmIdToServerId(_ui.GetRealmInputId()), selectedFilter, _ui.ViewMode == LeaderboardsScreen.CurrentViewMode.MY_LEVEL, position, count );
	}
	
	protected override void OnLeaderboardsUpdate( LeaderboardData leaderboard, bool error )
	{
		if ( error )
		{
			_ui.ResetViewOnError();
		}
		else if(leaderboard.requestType == LeaderboardRequestType.PLAYER) 
		{	
			// Find selected leaderboard from data
			LeaderboardEntry selectedLeaderboard = null;
			if ( _ui.GetSelectWidget().IsBattleTabSelected ) {
				// Entries are keyed by the lowercased enum name, so BATTLE_RATING is looked up as
				// "battle_rating".
				if ( leaderboard.Leaderboard.LeaderboardEntries.ContainsKey( LeaderboardType.BATTLE_RATING.ToString().ToLowerInvariant() ) ) {
					selectedLeaderboard = leaderboard.Leaderboard.LeaderboardEntries[LeaderboardType.BATTLE_RATING.ToString().ToLowerInvariant()];   
				}
			}
			else if ( _ui.GetSelectWidget().IsEconomyTabSelected ) {
				if ( leaderboard.Leaderboard.LeaderboardEntries.ContainsKey( LeaderboardType.ECONOMY.ToString().ToLowerInvariant() ) ) {
					selectedLeaderboard = leaderboard.Leaderboard.LeaderboardEntries[LeaderboardType.ECONOMY.ToString().ToLowerInvariant()];
				}
			}
			else if ( _ui.GetSelectWidget().IsMilitaryTabSelected ) {
				if ( leaderboard.Leaderboard.LeaderboardEntries.ContainsKey( LeaderboardType.MILITARY.ToString().ToLowerInvariant() ) ) {
					selectedLeaderboard = leaderboard.Leaderboard.LeaderboardEntries[LeaderboardType.MILITARY.ToString().ToLowerInvariant()];
				}
			}
			else if( _ui.GetSelectWidget().IsKillsTabSelected ) {
				if ( leaderboard.Leaderboard.LeaderboardEntries.ContainsKey( LeaderboardType.KILLS.ToString().ToLowerInvariant() ) ) {
					selectedLeaderboard = leaderboard.Leaderboard.LeaderboardEntries[LeaderboardType.KILLS.ToString().ToLowerInvariant()];
				}
			}
			
			// A missing or empty board resets the leaderboard state; an empty board that exists
			// also passes its time remaining, turned from seconds to milliseconds (times 1000),
			// together with its cooldown.
			if ( selectedLeaderboard == null || selectedLeaderboard.Rankings.Count == 0 ) {
				if(selectedLeaderboard != null)
				{
					_ui.GetSelectWidget().SetTimeRemaining(selectedLeaderboard.TimeRemaining * 1000, selectedLeaderboard.Cooldown);
				}
				_ui.ResetLeaderboardState();
			}
			else {
				// Stays -1 when the player's id is not among the returned rankings.
				int playerPosition = -1;
				string playerId = SettlementService.GetUserId();
				
				if ( selectedLeaderboard.RankingDict.ContainsKey( playerId ) ) {
					playerPosition = selectedLeaderboard.RankingDict[playerId].Position;
				}
				
				_ui.OnLeaderboardUpdate( leaderboard, playerPosition );
		
				foreach ( RankingRow ranking in selectedLeaderboard.Rankings )
				{
					KingdomInfoService.Request(ranking.Id, UpdateKingdomInfoForRow);
				}
				
				if (_topThreeRequestInProgress) {
					_topThreeRequestInProgress = false;
					// Request more leaderboard data after loading top three entries
					int startPosition = Mathf.Max( _playerPosition - 3, 3 );
					RequestLeaderboardBySelectedTab( startPosition, _ui.DataSize );
				}
				else {
					_ui.ResetView();
				}
			}
		}
	}

	private void UpdateKingdomInfoForRow(string userId, KingdomInfo info)
	{
		// Info replies can arrive after the mediator is no longer awake; they are dropped then and
		// the view is not touched.
		if(!Awake)
		{
			return;
		}
		_ui.UpdateKingdomInfoForRow(userId, info);
	}

	private void OnNewAllianceInfoReceived(string userId, AllianceInfo info)
	{
		if(!Awake)
		{
			return;
		}
		_ui.OnNewAllianceInfoReceived(userId, info);
	}
}
