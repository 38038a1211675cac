using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.View.Shared.Events;

public class AllianceMembersViewMediator : RankingViewMediator
{
	private AllianceMembersView _ui;
	private string _battlesKey;
	private BattleRatingRankingRowComparer _battleRatingRankingRowComparer = new BattleRatingRankingRowComparer();
	
	public AllianceMembersViewMediator(AllianceMembersView ui) : base()
	{
		_ui = ui;
		ForceAllianceInfoRefresh = true;
	}
	
	public bool ForceAllianceInfoRefresh { get; set; }
	
	public override void RegisterEvents()
	{
		base.RegisterEvents();
		// Subscribed here but removed only in OnDestroy, so alliance updates keep reaching the
		// view while events are removed.
		AllianceEvents.OnAllianceUpdate += HandleAllianceResponse;
		LeaderboardsService.AddUserRankingsReponseHandler(UserRankingsReceived);
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
		AllianceEvents.OnAllianceUpdate -= HandleAllianceResponse;
	}
	
	public override void RemoveEvents()
	{
		base.RemoveEvents();
		LeaderboardsService.RemoveUserRankingsReponseHandler(UserRankingsReceived);
	}
	
	public override void RefreshData()
	{
		GetMoreLeaderboardData(_ui.CurrentPosition, _ui.DataSize);
	}
	
	public void GetMoreLeaderboardData(int position, int count)
	{
		//Pull down the Ranking view ID set by the leaderboard or alliance browser..
		//This triggers a process to pull down the Alliance Object, then pull down all the players in the alliance
		//then populate the information through requests for user rankings.
		AllianceInfoService.Request(_ui.AllianceToViewId ,LatestAllianceInfoUpdate, ForceAllianceInfoRefresh);
		// Only the first request after construction forces a fresh fetch; later refreshes can use
		// whatever the service already holds.
		ForceAllianceInfoRefresh = false;
	}
	
	public override void RequestLeaderboard(List<LeaderboardType> types, int position, int count)
	{
		//Nothing required for this implementation
	}
	
	public bool HasAlliance()
	{
		return SettlementService.HasAlliance();
	}
	
	public void LeaveAlliance()
	{
		AllianceInfoService.LeaveAlliance(new CallbackContainer<string>(item => {}, error => {}));
	}
	
	public void JoinAlliance(string allianceId)
	{
		AllianceInfoService.JoinAlliance(allianceId, new CallbackContainer<string>(id => {}, error => {}));
	}
	
	public void KickAlliance(string userId)
	{
		AllianceInfoService.KickFromAlliance(userId, new CallbackContainer<string>(item => {}, error => {}));
	}
	
	public void DecideAlliance(string userId, bool accept)
	{
		if(accept)
			AllianceInfoService.AcceptAllianceMember(userId, new CallbackContainer<string>(item => {}, error => {}));
		else
			AllianceInfoService.RejectAllianceMember(userId, new CallbackContainer<string>(item => {}, error => {}));
	}
	
	private void HandleAllianceResponse()
	{
		_ui.OnAllianceResponse(false);
	}
	
	private void RequestAllianceRankings(List<string> allianceMembers)
	{
		//Request the battle ratings of all the users in the current alliance.
		LeaderboardsService.GetAllianceRankings(allianceMembers, LeaderboardRequestType.PLAYER);
	}
	
	private void LatestAllianceInfoUpdate(string allianceId, AllianceInfo info)
	{
		if(info != null)
		{
			// Captured before the view takes the new info, because that call fills the member list
			// and would hide that this is the first load.
			bool allianceListEmpty = _ui.AllianceMembers == null || _ui.AllianceMembers.Count == 0;
			_ui.LatestAllianceInfoUpdate(allianceId, info);
			if(allianceListEmpty)
			{
				// On first load the member rankings drive the rows, so the per-row alliance
				// updates below are skipped.
				RequestAllianceRankings(_ui.AllianceMembers);
				return;
			}
			
			//This code below updates the alliance's info with realms owned and members for each tile.
			foreach(string memberID in info.Members)
			{
				_ui.UpdateAllianceInfoForRow(memberID, info);
			}
			foreach(string memberID in info.PendingMembers)
			{
				_ui.UpdateAllianceInfoForRow(memberID, info);
			}
		}
	}
	
	protected override void OnLeaderboardsUpdate(LeaderboardData leaderboard, bool error)
	{
		//do nothing
	}
	
	/// <summary>
	/// Shares the user rankings channel with the alliances screen, so ALLIANCE-typed responses are
	/// left to that screen.
	/// </summary>
	protected void UserRankingsReceived(UserRanking userRanking, bool error)
	{
		if(error)
		{
			_ui.ResetViewOnError();
			return;
		}
		
		//Ignore alliance rating responses, as they are handled by the alliances ranking view.
		if(userRanking.RequestType == LeaderboardRequestType.ALLIANCE)
			return;
		
		if(userRanking.BattleRating == null){
			_ui.ResetViewOnError();
			return;
		}
		
		//Sort the battle rating list from largest to smallest
		userRanking.BattleRating.Sort(_battleRatingRankingRowComparer);
		//Let's set the current players position on the ranking
		int currentPlayerPosition = -1;
		string currentPlayerId = SettlementService.GetUserId();
		int counter = 0;
		foreach(RankingRow rankingRow in userRanking.BattleRating)
		{
			if(currentPlayerId == rankingRow.Id)
			{
				// Index in the sorted list, not the server's ranking position.
				currentPlayerPosition = counter;
				break;
			}
			counter++;
		}
		
		_ui.OnBattleRankingsReceived(userRanking.BattleRating, currentPlayerPosition);
		
		//Register an order to get the kingdom info in for that user.
		foreach(RankingRow rankingRow in userRanking.BattleRating)
		{
			// Hands replies to the view through this class's Awake-checked handler.
			KingdomInfoService.Request(rankingRow.Id, UpdateKingdomInfoForRow);
		}
		
		//Request the alliance info for the given alliance information.
		foreach(RankingRow rankingRow in userRanking.BattleRating)
		{
			_ui.UpdateAllianceInfoForRow(rankingRow.Id, _ui.AllianceInfo);
		}
		
	}
	
	private void UpdateKingdomInfoForRow(string userId, KingdomInfo info)
	{
		// Replies can arrive after the screen closes; they are dropped then.
		if(!Awake)
			return;
		
		_ui.UpdateKingdomInfoForRow(userId, info);
	}
}
