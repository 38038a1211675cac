/*
 * Builds a leaderboard range query from a LeaderboardsRequest and parses the reply into a
 * Leaderboard. There are two URL layouts, one keyed by instance and one keyed by realm, chosen by
 * whether RealmId is empty. Both add a time-based timestamp and optional level-match and filter
 * fragments.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using Belvevik.RoboPuppy;
using System.Collections.Generic;

namespace Belvevik.Kotr.Controller
{
	public partial class LeaderboardsCommand : BasePlatformCommand
	{
		/// <summary>
		/// Slot {5} takes the level-match fragment or an empty string, {6} the timestamp and {7}
		/// the filter fragment or an empty string.
		/// </summary>
		static readonly string LEADERBOARD_PATH_FORMAT = "v1/leaderboards/types/{0}/range?instance={1}&account_id={2}&start={3}&count={4}{5}&timestamp={6}{7}";
		/// <summary>
		/// Each fragment starts with &amp; so that it can be dropped by substituting an empty
		/// string.
		/// </summary>
		static readonly string LEADERBOARD_PATH_MATCH_LEVEL = "&similiar_level=" + AccountsService.MATCH_USER_LEVEL_RANGE;
		static readonly string LEADERBOARD_PATH_FILTERED = "&filter=privetor_mario";
		/// <summary>
		/// Realm order differs: the realm string goes in slot 4 as the realm parameter after
		/// count, then timestamp, then level match and filter.
		/// </summary>
		static readonly string LEADERBOARD_PATH_FORMAT_REALM = "v1/leaderboards/types/{0}/range?account_id={1}&start={2}&count={3}&realm={4}&timestamp={5}{6}{7}";
		
		public LeaderboardsCommand (BaseNetContext context, string platformApiKey) : base(context, platformApiKey)
		{
		}

		override public string HttpMethod(Event evt)
		{
			return GET_METHOD;
		}

		override public string GetPath(Event evt)
		{
			LeaderboardsRequest leaderboardEvent = (LeaderboardsRequest)evt;
			

			string leaderboardPath = "";

			// endpoints are separate because the app doesn't need RealmIds even when
			// you enter a tournament.  we don't have a way to filter out just the
			// tournaments. 

			if (string.IsNullOrEmpty(leaderboardEvent.RealmId)) 
			{
				// Example: types A and B joined by LeaderboardFilter.SEPARATOR, instance 3,
				// account a1, start 0, count 10, no level limit and no filter give
				// v1/leaderboards/types/A<sep>B/range?instance=3&account_id=a1&start=0&count=10&timestamp=<ticks>.
				leaderboardPath = string.Format (LEADERBOARD_PATH_FORMAT, 
					string.Join(LeaderboardFilter.SEPARATOR, ConvertLeaderboardTypeEnums(leaderboardEvent.LeaderboardTypeList)), 
					leaderboardEvent.InstanceId, leaderboardEvent.AccountId, leaderboardEvent.Start, leaderboardEvent.Count, 
					leaderboardEvent.LimitToPlayerLevel ? LEADERBOARD_PATH_MATCH_LEVEL : "",
					System.DateTime.UtcNow.ToFileTimeUtc(),
					(leaderboardEvent.FilterType == LeaderboardFilterType.FILTERED_PRIVETOR_MARIO ? LEADERBOARD_PATH_FILTERED : "")
					);
			} 
			else // string.IsNullOrEmpty (leaderboardEvent.RealmId) == false
			{
				// InstanceId is not part of this URL. ToFileTimeUtc supplies the timestamp as
				// 100-nanosecond ticks of the current UTC time, so consecutive calls normally
				// build different paths.
				leaderboardPath = string.Format (LEADERBOARD_PATH_FORMAT_REALM, 
					string.Join(LeaderboardFilter.SEPARATOR, ConvertLeaderboardTypeEnums(leaderboardEvent.LeaderboardTypeList)), 
					leaderboardEvent.AccountId, leaderboardEvent.Start, leaderboardEvent.Count, 
					leaderboardEvent.RealmId, 
					System.DateTime.UtcNow.ToFileTimeUtc(),
					leaderboardEvent.LimitToPlayerLevel ? LEADERBOARD_PATH_MATCH_LEVEL : "", 
					(leaderboardEvent.FilterType == LeaderboardFilterType.FILTERED_PRIVETOR_MARIO ? LEADERBOARD_PATH_FILTERED : ""));
			}

			
			return leaderboardPath;
		}

		override public string GetRequestBody(Event evt)
		{
			// GET request doesn't have a body
			return string.Empty;
		}

		override protected ResponseEvent GetResponseEvent(JsonNode responseData, List<KOTRError> errors, Event trigger)
		{
			// The trigger is cast before the error check but read only on success, where its
			// RequestType is copied onto the response.
			LeaderboardsRequest lbEvent = (LeaderboardsRequest) trigger;
			
			if (errors != null && errors.Count > 0)
			{
				return new LeaderboardsResponse(errors);
			}

			return new LeaderboardsResponse(Leaderboard.Parse(responseData), lbEvent.RequestType);
		}
	}		  
}
