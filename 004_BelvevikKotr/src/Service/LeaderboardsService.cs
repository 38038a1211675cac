/*
 * Client-side gateway for ranking and tournament queries. Each public Get method reads the current
 * user account from the accounts service, wraps it with the caller's arguments in a request event
 * and dispatches it on a private event bus, where OverrideUrl has bound network commands for one
 * server address. Replies arrive as response events at the private On handlers, which unpack them
 * and invoke the callbacks registered through the Add/Remove methods. A response that arrives
 * while no callback is registered for its kind is dropped, so callers register before requesting.
 * OverrideUrl must run before any request; the constructor calls it.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Controller;
using Belvevik.Kotr.Model.Platform;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Service
{
	public class LeaderboardsService : BaseService, ILeaderboardsService
	{
		/// <summary>
		/// Private bus that holds the request-to-command mappings; it is replaced on each
		/// OverrideUrl call, so later dispatches reach only commands built for the newest address.
		/// </summary>
		private EventBus _eventBus;
		/// <summary>
		/// Multicast callback fields, one per response kind; null means no listener and makes the
		/// matching On handler return early.
		/// </summary>
		private UserRankingsResponseHandler _userRankingEvent;
		private LeaderboardsResponseHandler _leaderboardsEvent;
		private TournamentResultsResponseHandler _tournamentResultsEvent;
		private TournamentsResponseHandler _tournamentsEvent;
		private TournamentUserRankingsResponseHandler _tournamentUserRankingsEvent;
		/// <summary>
		/// Board types sent with every player ranking request; the constructor fills it with four
		/// entries.
		/// </summary>
		private List<LeaderboardType> _leaderboardList;
		/// <summary>
		/// Board types sent with every alliance ranking request; the constructor fills it with two
		/// entries.
		/// </summary>
		private List<LeaderboardType> _allianceLeaderboardList;

		public LeaderboardsService (KotrContext context) : base (context)
		{
			// Starts the instance with no callbacks registered before the buses are wired.
			ClearHandlers ();
			// Binds the commands to the platform services server address; calling OverrideUrl
			// again later repoints them.
			OverrideUrl (context.PlatformServicesServerAddress);

			_leaderboardList = new List<LeaderboardType>(4);
			_leaderboardList.Add(LeaderboardType.BATTLE_RATING);
			_leaderboardList.Add(LeaderboardType.MILITARY);
			_leaderboardList.Add(LeaderboardType.ECONOMY);
			_leaderboardList.Add(LeaderboardType.KILLS);

			_allianceLeaderboardList = new List<LeaderboardType>(2);
			_allianceLeaderboardList.Add(LeaderboardType.BATTLE_RATING);
			_allianceLeaderboardList.Add(LeaderboardType.SHRINES_CAPTURED);
		}

		/// <summary>
		/// Looked up from the global service registry on every access rather than cached; the cast
		/// assumes the registry returns an AccountsService for this key.
		/// </summary>
		private AccountsService AccountsService
		{
			get
			{
				return (AccountsService)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.ACCOUNTS_SERVICE);
			}
		}

		/// <summary>
		/// Each call builds a fresh net context, so each command gets its own instance sharing the
		/// request maker, url and client version.
		/// </summary>
		private BaseCommand.BaseNetContext CreateNetContext(string url)
		{
			return new BaseCommand.BaseNetContext(KotrContext.Instance.RequestMaker, url, KotrContext.Instance.ClientVersion);
		}

		public void OverrideUrl(string url)
		{
			_eventBus = new EventBus ();

			// Unmapping before mapping means a repeated OverrideUrl call re-registers each handler
			// rather than adding a second registration beside the first.
			KotrContext.Instance.UnmapHandler (EventTypes.USER_RANKING_RESPONSE, OnUserRankingResponse);
			KotrContext.Instance.UnmapHandler (EventTypes.LEADERBOARD_RESPONSE, OnLeaderboardsResponse);
			KotrContext.Instance.UnmapHandler (EventTypes.GET_TOURNAMENTS_RESPONSE, OnTournamentsResponse);
			KotrContext.Instance.UnmapHandler (EventTypes.GET_TOURNAMENT_RESULTS_RESPONSE, OnTournamentsResultsResponse);
			KotrContext.Instance.UnmapHandler (EventTypes.GET_TOURNAMENT_USER_RANKINGS_RESPONSE, OnTournamentUserRankingsResponse);

			KotrContext.Instance.MapHandler (EventTypes.USER_RANKING_RESPONSE, OnUserRankingResponse);
			KotrContext.Instance.MapHandler (EventTypes.LEADERBOARD_RESPONSE, OnLeaderboardsResponse);
			KotrContext.Instance.MapHandler (EventTypes.GET_TOURNAMENTS_RESPONSE, OnTournamentsResponse);
			KotrContext.Instance.MapHandler (EventTypes.GET_TOURNAMENT_RESULTS_RESPONSE, OnTournamentsResultsResponse);
			KotrContext.Instance.MapHandler (EventTypes.GET_TOURNAMENT_USER_RANKINGS_RESPONSE, OnTournamentUserRankingsResponse);

			// The new private bus gets the same handlers, so responses raised on it reach them as
			// well.
			_eventBus.MapHandler (EventTypes.USER_RANKING_RESPONSE, OnUserRankingResponse);
			_eventBus.MapHandler (EventTypes.LEADERBOARD_RESPONSE, OnLeaderboardsResponse);
			_eventBus.MapHandler (EventTypes.GET_TOURNAMENTS_RESPONSE, OnTournamentsResponse);
			_eventBus.MapHandler (EventTypes.GET_TOURNAMENT_RESULTS_RESPONSE, OnTournamentsResultsResponse);
			_eventBus.MapHandler (EventTypes.GET_TOURNAMENT_USER_RANKINGS_RESPONSE, OnTournamentUserRankingsResponse);

			// Request events are mapped to commands only on the private bus, which is why every
			// Get method dispatches through _eventBus.
			_eventBus.MapCommand (EventTypes.USER_RANKING_REQUEST, new UserRankingCommand(CreateNetContext(url)));
			_eventBus.MapCommand (EventTypes.LEADERBOARD_REQUEST, new LeaderboardCommand(CreateNetContext(url)));
			_eventBus.MapCommand (EventTypes.GET_TOURNAMENTS_REQUEST, new GetTournamentsCommand(CreateNetContext(url)));
			_eventBus.MapCommand (EventTypes.GET_TOURNAMENT_RESULTS_REQUEST, new GetTournamentResultsCommand(CreateNetContext(url)));
			_eventBus.MapCommand (EventTypes.GET_TOURNAMENT_USER_RANKINGS_REQUEST, new GetTournamentUserRankingsCommand(CreateNetContext(url)));
		}

		public void GetUserRankings()
		{
			// Default: no player-level limit and the REALM filter.
			GetUserRankings(false, LeaderboardFilterType.REALM);
		}

		public void GetUserRankings(bool limitToPlayerLevel, LeaderboardFilterType filterType)
		{
			var account = AccountsService.GetUserAccount();
			// The user's own InstanceAccountId is the subject of the ranking, sent with the fixed
			// four-type player list.
			_eventBus.Dispatch(new UserRankingRequest(account.InstanceAccountId, LeaderboardRequestType.PLAYER, account.InstanceId, _leaderboardList, limitToPlayerLevel, filterType));
		}

		private string CommaSeparatedList(List<string> users)
		{
			// Joins ids with commas and no spaces, e.g. ["a7","b2"] becomes "a7,b2".
			return string.Join(",", users.ToArray());
		}

		public void GetAllianceRankings(List<string> users, LeaderboardRequestType type)
		{
			var account = AccountsService.GetUserAccount();
			// Reuses the user-ranking request but puts the joined id list where GetUserRankings
			// puts the user's own id, with the alliance type list, no level limit and the INSTANCE
			// filter; the reply comes back through the user-ranking callbacks.
			_eventBus.Dispatch(new UserRankingRequest(CommaSeparatedList(users), type, account.InstanceId, _allianceLeaderboardList, false, LeaderboardFilterType.INSTANCE));
		}

		public void GetLeaderboard(List<LeaderboardType> typeList, LeaderboardRequestType requestType, LeaderboardFilterType filterType, bool limitToPlayerLevel, int start, int count)
		{
			// Forwards to the full overload with string.Empty as the realmId argument.
			GetLeaderboard(typeList, requestType, string.Empty, filterType, limitToPlayerLevel, start, count);
		}

		public void GetLeaderboard(List<LeaderboardType> typeList, LeaderboardRequestType requestType, string realmId, LeaderboardFilterType filterType, bool limitToPlayerLevel, int start, int count)
		{
			var account = AccountsService.GetUserAccount();
			// The request's argument order differs from this method's: start and count come before
			// limitToPlayerLevel, and realmId is last.
			_eventBus.Dispatch(new LeaderboardsRequest(typeList, requestType, account.InstanceAccountId, account.InstanceId, filterType, start, count, limitToPlayerLevel, realmId));
		}

		public void GetTournaments()
		{
			// Defaults to excluding past tournaments.
			GetTournaments(false);
		}

		public void GetTournaments(bool includePast)
		{
			var account = AccountsService.GetUserAccount();
			_eventBus.Dispatch(new GetTournamentsEvent(includePast, account.InstanceId, account.InstanceAccountId));
		}

		public void GetTournamentResults(string id, int round, int start, int count)
		{
			var account = AccountsService.GetUserAccount();
			_eventBus.Dispatch(new GetTournamentResultsEvent(id, account.InstanceId, account.InstanceAccountId, round, start, count));
		}

		public void GetTournamentUserRankings(List<string> users, string tournamentId, int round)
		{
			var account = AccountsService.GetUserAccount();
			_eventBus.Dispatch(new GetTournamentUserRankingsEvent(tournamentId, users, account.InstanceId, account.InstanceAccountId, round));
		}

		public void GetOurTournamentUserRanking(string tournamentId, int round)
		{
			var account = AccountsService.GetUserAccount();
			// Wraps the current user's own id in a one-element list and reuses the multi-user
			// request.
			var users = new List<string>(1);
			users.Add(account.InstanceAccountId);
			GetTournamentUserRankings(users, tournamentId, round);
		}

		public void AddUserRankingsReponseHandler(UserRankingsResponseHandler callback)
		{
			// Removing first keeps Add idempotent: adding the same delegate twice leaves one
			// subscription, because removing a delegate that is not subscribed changes nothing.
			// The other Add methods follow the same pattern.
			RemoveUserRankingsReponseHandler(callback);
			_userRankingEvent += callback;
		}

		public void RemoveUserRankingsReponseHandler(UserRankingsResponseHandler callback)
		{
			_userRankingEvent -= callback;
		}

		public void AddLeaderboardsReponseHandler(LeaderboardsResponseHandler callback)
		{
			RemoveLeaderboardsReponseHandler(callback);
			_leaderboardsEvent += callback;
		}

		public void RemoveLeaderboardsReponseHandler(LeaderboardsResponseHandler callback)
		{
			_leaderboardsEvent -= callback;
		}

		public void AddTournamentResultsResponseHandler(TournamentResultsResponseHandler callback)
		{
			RemoveTournamentResultsResponseHandler(callback);
			_tournamentResultsEvent += callback;
		}

		public void RemoveTournamentResultsResponseHandler(TournamentResultsResponseHandler callback)
		{
			_tournamentResultsEvent -= callback;
		}

		public void AddTournamentResponseHandler(TournamentsResponseHandler callback)
		{
			RemoveTournamentResponseHandler(callback);
			_tournamentsEvent += callback;
		}

		public void RemoveTournamentResponseHandler(TournamentsResponseHandler callback)
		{
			_tournamentsEvent -= callback;
		}

		public void AddTournamentUserRankingsResponseHandler(TournamentUserRankingsResponseHandler callback)
		{
			RemoveTournamentUserRankingsResponseHandler(callback);
			_tournamentUserRankingsEvent += callback;
		}

		public void RemoveTournamentUserRankingsResponseHandler(TournamentUserRankingsResponseHandler callback)
		{
			_tournamentUserRankingsEvent -= callback;
		}

		/// <summary>
		/// Drops every registered callback at once; bus mappings are left as they are.
		/// </summary>
		public void ClearHandlers()
		{
			_userRankingEvent = null;
			_leaderboardsEvent = null;
			_tournamentsEvent = null;
			_tournamentResultsEvent = null;
			_tournamentUserRankingsEvent = null;
		}

		private void OnUserRankingResponse(Event evt)
		{
			// The cast runs before the listener check, so a response of another type throws even
			// when nobody is listening.
			var response = (UserRankingResponse)evt;
			if (_userRankingEvent == null)
			{
				return;
			}

			// On error listeners get (null, true) rather than a partial result.
			if (response.Error)
			{
				_userRankingEvent(null, true);
			}
			else
			{
				_userRankingEvent(response.UserRanking, false);
			}
		}

		private void OnLeaderboardsResponse(Event evt)
		{
			var response = (LeaderboardsResponse)evt;
			if (_leaderboardsEvent == null)
			{
				return;
			}

			if (response.Error)
			{
				_leaderboardsEvent(null, true);
				return;
			}

			// Only PLAYER and ALLIANCE responses reach listeners; any other request type is
			// dropped without a callback.
			if (response.RequestType == LeaderboardRequestType.PLAYER || response.RequestType == LeaderboardRequestType.ALLIANCE)
			{
				// Wrapping the board together with its request type lets a listener tell which
				// kind of request the board answers.
				var data = new LeaderboardData();
				data.requestType = response.RequestType;
				data.Leaderboard = response.Leaderboard;
				_leaderboardsEvent(data, false);
			}
		}

		private void OnTournamentsResponse(Event evt)
		{
			var response = (GetTournamentsResponseEvent)evt;
			if (_tournamentsEvent != null)
			{
				// Unlike the ranking handlers, the payload is forwarded even when Error is set,
				// together with the flag.
				_tournamentsEvent(response.Tournaments, response.Error);
			}
		}

		private void OnTournamentsResultsResponse(Event evt)
		{
			var response = (GetTournamentResultsResponseEvent)evt;
			if (_tournamentResultsEvent != null)
			{
				// Only the tournament field of the LeaderboardData is filled, and it is passed on
				// with the error flag whatever that flag's value.
				var data = new LeaderboardData();
				data.tournament = response.Tournament;
				_tournamentResultsEvent(data, response.Error);
			}
		}

		private void OnTournamentUserRankingsResponse(Event evt)
		{
			var response = (GetTournamentUserRankingsResponseEvent)evt;
			if (_tournamentUserRankingsEvent != null)
			{
				_tournamentUserRankingsEvent(response.Rankings, response.Error);
			}
		}
	}
}
