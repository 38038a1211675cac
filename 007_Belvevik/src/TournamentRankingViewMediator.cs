/*
 * Fills a tournament leaderboard view in stages. RequestInitialTournamentRankings stores the
 * tournament id and asks for our own ranking. OnTournamentRankingsUpdate finds us by player id,
 * then by alliance id, and requests a page of results around our position. OnLeaderboardsUpdate
 * sets up the layout while the type is unknown, marks our row, and requests kingdom or alliance
 * details for every row, which arrive through the per-row callbacks. RefreshData requests the
 * tournament list, and only the response after such a request is handled. Each response handler
 * returns early when Awake is false and resets the view on error.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.View.Mediators;

using System;
using System.Collections.Generic;

using UnityEngine;

public class TournamentRankingViewMediator : RankingViewMediator
{
	/// <summary>
	/// The constructor registers no handlers; RegisterEvents must be called before any responses
	/// arrive and before Awake becomes true.
	/// </summary>
	public TournamentRankingViewMediator (TournamentRankingView ui)
	{
		_ui = ui;

		_data.Reset();
    }

    public override void RegisterEvents()
    {
        base.RegisterEvents();

	    LeaderboardsService.AddTournamentResponseHandler(OnGetTournamentsUpdate);
		LeaderboardsService.AddTournamentResultsResponseHandler(OnLeaderboardsUpdate);
		LeaderboardsService.AddTournamentUserRankingsResponseHandler(OnTournamentRankingsUpdate);
	}

    public override void RemoveEvents()
    {
		base.RemoveEvents();

	    LeaderboardsService.RemoveTournamentResponseHandler(OnGetTournamentsUpdate);
		LeaderboardsService.RemoveTournamentResultsResponseHandler(OnLeaderboardsUpdate);
		LeaderboardsService.RemoveTournamentUserRankingsResponseHandler(OnTournamentRankingsUpdate);
    }

	/// <summary>
	/// Left empty; this view fetches its results through RequestTournamentRankings.
	/// </summary>
	public override void RequestLeaderboard(List<LeaderboardType> typeList, int position = 0, int count = 50)
	{
	}

	public void RequestInitialTournamentRankings(string tournamentId)
	{
		_data.tournamentId = tournamentId;
		// Clearing the flag makes the next results response set up the view's layout.
		_data.tournamentTypeKnown = false;
		LeaderboardsService.GetOurTournamentUserRanking(tournamentId, 0);
	}

	/// <summary>
	/// Both overloads return -1 for position and rank when the id is not found.
	/// </summary>
	private void FindPositionAndRank (string id, Dictionary<string, RankingRow> rankings, out int position, out int rank)
	{
		position = -1;
		rank = -1;
		
		if ( rankings.ContainsKey( id ) )
		{
			position = rankings[id].Position;
			rank = rankings[id].Rank;
		}
	}

	private void FindPositionAndRank (string id, List<RankingRow> rankings, out int position, out int rank)
	{
		position = -1;
		rank = -1;

		foreach (RankingRow row in rankings)
		{
			// The search stops at the first row whose id matches.
			if (row.Id.Equals( id ))
			{
				position = row.Position;
				rank = row.Rank;
				break;
			}
		}
	}

	private void OnTournamentRankingsUpdate (TournamentRankings rankings, bool error)
	{
		// This bails, for example, when the user touches "Close" and hides this mediator's view.
		if (!Awake)
		{
			return;
		}

		if (error)
		{
			_ui.ResetViewOnError();
			return;
		}

		Int32 ourRank = -1;
		Int32 ourPosition = -1;

		// Try both player id and allieance id.
		FindPositionAndRank( AccountsService.GetUserAccount().InstanceAccountId, rankings.Rankings, out ourPosition, out ourRank );
		// The alliance id is tried only when the player id was not found and we belong to an
		// alliance.
		if ( ourPosition == -1 && SettlementService.HasAlliance() )
		{
			FindPositionAndRank( SettlementService.GetOurAllianceId(), rankings.Rankings, out ourPosition, out ourRank );		
		}

		// Only a position above 0 counts as a registered score, so not being found (-1) shows as
		// unregistered.
		_ui.SetHasRegisteredScore(ourPosition > 0, ourRank, _data.tournamentId);
		
		// The page starts three places above our position; a position of 3 or less, including -1
		// when we were not found, starts at the top. For example, position 10 requests results
		// from 7.
		if (ourPosition <= 3)
		{
			RequestTournamentRankings(_data.tournamentId, 0, _ui.DataSize);
		}
		else
		{
			RequestTournamentRankings(_data.tournamentId, Mathf.Max(ourPosition - 3, 0), _ui.DataSize);
		}
	}

	public void SetTournamentTypeAlreadyKnown()
	{
		// Lets callers whose layout is already set make OnLeaderboardsUpdate skip
		// SetupForRequestType.
		_data.tournamentTypeKnown = true;
	}
	
	public void RequestTournamentRankings(string tournamentId, int position, int count)
	{
		LeaderboardsService.GetTournamentResults(tournamentId, 0, position, count);
	}

	public override void RefreshData()
	{
		// Marks the next tournaments response as ours; any response that arrives without a pending
		// request is ignored.
		_ourTournamentRequest = true;

		LeaderboardsService.GetTournaments ();
	}

	private void OnGetTournamentsUpdate (Tournaments tournaments, bool error)
	{
		// This bails, for example, when the user touches "Close" and hides this mediator's view.
		if (!Awake || !_ourTournamentRequest)
		{
			return;
		}

		// The flag is cleared before the error check, so each request gets at most one handled
		// response.
		_ourTournamentRequest = false;

		if (error)
		{
			_ui.ResetViewOnError();
			return;
		}

		// Update the tournament type buttons.
		_ui.OnTournamentsUpdate (tournaments);
	}

	protected override void OnLeaderboardsUpdate(LeaderboardData leaderboard, bool error)
	{
		// This bails, for example, when the user touches "Close" and hides this mediator's view.
		if (!Awake)
		{
			return;
		}

		if (error)
		{
			_ui.ResetViewOnError();
			return;
		}

		// We have a type, so update the arrangement and start using its ids to update results.
		if (!_data.tournamentTypeKnown)
		{
			// Finish setting up the view.
			_ui.SetupForRequestType(leaderboard.tournament.LeaderboardRequestType, leaderboard.tournament.PlacementType);
			
			_data.Reset();
        }
		
		// Update the view.
		Int32 ourTournamentRank = -1;
		Int32 ourTournamentPosition = -1;

		// For player boards our row is found by player id. For alliance boards it is found by
		// alliance id, and only when we have an alliance; otherwise our position stays -1.
		if (leaderboard.tournament.LeaderboardRequestType == LeaderboardRequestType.PLAYER)
		{
			FindPositionAndRank( AccountsService.GetUserAccount().InstanceAccountId, leaderboard.tournament.Results, out ourTournamentPosition, out ourTournamentRank );
		}
		else if (leaderboard.tournament.LeaderboardRequestType == LeaderboardRequestType.ALLIANCE && SettlementService.HasAlliance())
		{
			FindPositionAndRank( SettlementService.GetOurAllianceId(), leaderboard.tournament.Results, out ourTournamentPosition, out ourTournamentRank );
		}
		
		_ui.OnLeaderboardUpdate (leaderboard, ourTournamentPosition);
		
		// Make some new requests, if necessary, to fill out the table's results.
		if (leaderboard.tournament.LeaderboardRequestType == LeaderboardRequestType.PLAYER)
		{
			// One details request is sent per row, and each response comes back by id to the row
			// callbacks below.
			SendKingdomInfoRequests( leaderboard.tournament.Results );
		}
		else if (leaderboard.tournament.LeaderboardRequestType == LeaderboardRequestType.ALLIANCE)
		{
			SendAllianceInfoRequests( leaderboard.tournament.Results );
		}
	}
	
	private void SendKingdomInfoRequests( List<RankingRow> results )
	{
		foreach( RankingRow row in results )
		{
            KingdomInfoService.Request( row.Id, UpdateKingdomInfoForRow, false );
		}
	}
	
	private void UpdateKingdomInfoForRow (string userId, KingdomInfo info)
	{
		// This bails, for example, when the user touches "Close" and hides this mediator's view.
		if (!Awake)
		{
			return;
		}

		_ui.UpdateKingdomInfoForRow(userId, info);
	}
	
	private void SendAllianceInfoRequests( List<RankingRow> results )
	{
		foreach( RankingRow row in results )
		{
            AllianceInfoService.Request( row.Id, UpdateAllianceInfoForRow, false );
		}
	}
	
	private void UpdateAllianceInfoForRow(string allianceId, AllianceInfo info)
	{
		// This bails, for example, when the user touches "Close" and hides this mediator's view.
		if (!Awake)
		{
			return;
		}

		_ui.UpdateAllianceInfoForRow(allianceId, info);
	}

    /// <summary>
    /// Because _data is a field, Reset and the flag assignments change it in place.
    /// </summary>
    private struct TournamentRequestData
    {
        public String tournamentId;
        public Boolean tournamentTypeKnown;

        public void Reset()
        {
            tournamentId = String.Empty;
            tournamentTypeKnown = false;
        }
    }

    private TournamentRankingView _ui;
	private TournamentRequestData _data;
	private Boolean _ourTournamentRequest;
}
