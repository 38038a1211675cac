using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.View.Shared.Events;

public class AlliancesRankingViewMediator : RankingViewMediator
{
	private AlliancesRankingView _ui;
	private List<LeaderboardType> _allAlliancesList;
	private string _shrinesKey;
	private string _battlesKey;
	private bool _topThreeRequestInProgress;
	private int _playerPosition = -1;
	
	public AlliancesRankingViewMediator(AlliancesRankingView ui) : base()
	{
		_ui = ui;
		//This list is used for every leaderboard request, so it is created once here.
		_allAlliancesList = new List<LeaderboardType>
		{
			LeaderboardType.SHRINES_CAPTURED,
			LeaderboardType.BATTLE_RATING
		};
		
		// Lower-cased names are the keys used in the leaderboard entries dictionary.
		_shrinesKey = LeaderboardType.SHRINES_CAPTURED.ToString().ToLowerInvariant();
		_battlesKey = LeaderboardType.BATTLE_RATING.ToString().ToLowerInvariant();
	}
	
	public override void RegisterEvents()
	{
		base.RegisterEvents();
		LeaderboardsService.AddUserRankingsReponseHandler(OnAllianceRankingsUpdate);
	}
	
	public override void RemoveEvents()
	{
		base.RemoveEvents();
		LeaderboardsService.RemoveUserRankingsReponseHandler(OnAllianceRankingsUpdate);
	}
	
	public override void RefreshData()
	{
		string id = SettlementService.GetOurAllianceId();
		if (!string.IsNullOrEmpty(id))
		{
			RequestAllianceRankings();
		}
		else
		{
			GetMoreLeaderboardData(0, _ui.DataSize);
		}
	}
	
	private void RequestAllianceRankings()
	{
		//Request the ranking of our own alliance.
		LeaderboardsService.GetAllianceRankings( 
			new List<string>() { SettlementService.GetOurAllianceId() }, 
			LeaderboardRequestType.ALLIANCE);
	}
	
	private void OnAllianceRankingsUpdate(UserRanking userRanking, bool error)
	{
		if(error)
		{
			_ui.ResetViewOnError();
			return;
		}
		//Only handle AllianceRating responses, as other responses may be pending.
		if(userRanking.RequestType != LeaderboardRequestType.ALLIANCE)
			return;
		
		// Zero or less means our alliance has no ranking, so the plain list from the top is loaded
		// instead.
		_playerPosition = 0;
		if(userRanking.BattleRating != null && userRanking.BattleRating.Count > 0)
			_playerPosition = userRanking.BattleRating[0].Position;
			
		if(_playerPosition > 0)
		{
			// With a ranking, the top three are fetched first and a second page near our alliance
			// follows once they arrive.
			_topThreeRequestInProgress = true;
			GetMoreLeaderboardData(0, 3);
		}
		else
		{
			GetMoreLeaderboardData(0, _ui.DataSize);
		}
	}
	
	//The leaderboard data is requested first and the alliance info afterwards,
	//and not the other way around as in the BattleRatingView
	public void GetMoreLeaderboardData(int position, int count)
	{
		//Start by requesting the leaderboard of shrines and battles
		RequestLeaderboard(_allAlliancesList, position, count);
	}
	
	public override void RequestLeaderboard(List<LeaderboardType> types, int position, int count)
	{
		//Request the alliance leaderboards for battles and shrines, across the instance.
		LeaderboardsService.GetLeaderboard(types, LeaderboardRequestType.ALLIANCE, LeaderboardFilterType.INSTANCE, false, position, count);
	}
	
	//The responses for the battles and shrines leaderboards come back here, there can be multiple leaderboards included in this.
	protected override void OnLeaderboardsUpdate(LeaderboardData leaderboard, bool error)
	{
		if(error)
		{
			_ui.ResetViewOnError();
			return;
		}
		//Only handle alliance leaderboard responses, as other requests share this handler.
		if(leaderboard.requestType != LeaderboardRequestType.ALLIANCE)
			return;
		
		//Check for no alliances to display.
		LeaderboardEntry leaderboardEntry = null;
		bool hasShrines = leaderboard.Leaderboard.LeaderboardEntries.ContainsKey(_shrinesKey);
		bool hasBattles = leaderboard.Leaderboard.LeaderboardEntries.ContainsKey(_battlesKey);
		
		// Battle entries are preferred for display; shrines are used only when battles are absent.
		if(hasBattles)
			leaderboardEntry = leaderboard.Leaderboard.LeaderboardEntries[_battlesKey];
		else if(hasShrines)
			leaderboardEntry = leaderboard.Leaderboard.LeaderboardEntries[_shrinesKey];
		
		if(leaderboardEntry == null || leaderboardEntry.Rankings.Count == 0)
		{
			_ui.ResetLeaderboardState();
			return;
		}
		
		int currentAlliancePosition = -1;
		//Get the position of the logged in player's alliance..
		string allianceId = KotrContext.Instance.ServerContext.Api.Models.FetchModel<Kingdom>().Alliance;
		if(!string.IsNullOrEmpty(allianceId))
		{
			// Stays -1 when the player has no alliance or it is not on this page.
			if(leaderboardEntry != null && leaderboardEntry.RankingDict.ContainsKey(allianceId))
			{
				currentAlliancePosition = leaderboardEntry.RankingDict[allianceId].Position;
			}
		}
			
		_ui.OnLeaderboardUpdate(leaderboard, currentAlliancePosition);
		
		//Request the alliance info for each ranked alliance.
		if(hasShrines || hasBattles)
		{
			foreach(string allianceId1 in leaderboardEntry.RankingDict.Keys)
			{
				AllianceInfoService.Request(allianceId1 ,UpdateAllianceInfoForRow);
			}
		}
		
		if(_topThreeRequestInProgress)
		{
			_topThreeRequestInProgress = false;
			//Get rest of ratings relative to the players position in the leaderboards
			int position = Mathf.Max((_playerPosition - 3), 3);
			GetMoreLeaderboardData(position, _ui.DataSize);
		}
	}
	//Sum up the realms held by all members of the alliance and update its row.
	private void UpdateAllianceInfoForRow(string allianceId, AllianceInfo allianceInfo)
	{
		if(!Awake || allianceInfo == null)
			return;
		
		int realmsHeld = 0;
		// Counts replies so the realm total is pushed once every member's kingdom has answered.
		int kingdomsToGet = allianceInfo.Members.Count;
		int kingdomsGotCount = 0;
		foreach(string member in allianceInfo.Members)
		{
			KingdomInfoService.Request(member, (userId, ki) =>
			{
				kingdomsGotCount++;
				realmsHeld += ki.RealmTowers.Count;
				if(kingdomsGotCount == kingdomsToGet)
				{
					_ui.UpdateAllianceInfoForRow(allianceId, allianceInfo, realmsHeld);
				}
			});
		}
		// Shows the row at once with a zero realm count; it is updated again when the last kingdom
		// reply arrives, and with no members only this call happens.
		_ui.UpdateAllianceInfoForRow(allianceId, allianceInfo, realmsHeld);
	}
}
