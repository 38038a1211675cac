/*
 * Fetches one account's rankings across several leaderboard types and parses them with
 * UserRanking.Parse, using the same type list that built the path.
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
	public partial class UserRankingCommand : BasePlatformCommand
	{
		/// <summary>
		/// Slots in order: the joined types, account id, instance, timestamp, then the optional
		/// level-match and filter fragments.
		/// </summary>
		static readonly string USER_RANKING_LEADERBOARD_PATH_FORMAT = "v1/leaderboards/types/{0}/users?account_id={1}&instance={2}&timestamp={3}{4}{5}";
		static readonly string USER_RANKING_LEADERBOARD_PATH_MATCH_LEVEL = "&similiar_level=" + AccountsService.MATCH_USER_LEVEL_RANGE;
		/// <summary>
		/// This command filters with instance_filter, not the filter parameter that the range query
		/// uses.
		/// </summary>
		static readonly string USER_RANKING_LEADERBOARD_PATH_FILTERED = "&instance_filter=privetor_mario";
		public UserRankingCommand(BaseNetContext context, string platformApiKey) : base(context, platformApiKey)
		{
		}

		override public string HttpMethod(Event evt)
		{
			return GET_METHOD;
		}

		override public string GetPath(Event evt)
		{
			UserRankingRequest rankingEvent = (UserRankingRequest)evt;

			// Example: type A, account a1, instance 3, with no level limit and no filter, gives
			// v1/leaderboards/types/A/users?account_id=a1&instance=3&timestamp=<ticks>.
			return string.Format(USER_RANKING_LEADERBOARD_PATH_FORMAT, string.Join(LeaderboardFilter.SEPARATOR, ConvertLeaderboardTypeEnums(rankingEvent.LeaderboardList)), rankingEvent.Id, rankingEvent.InstanceId,  System.DateTime.UtcNow.ToFileTimeUtc(),
				(rankingEvent.LimitToPlayerLevel ? USER_RANKING_LEADERBOARD_PATH_MATCH_LEVEL : ""),
					(rankingEvent.FilterType == LeaderboardFilterType.FILTERED_PRIVETOR_MARIO ? USER_RANKING_LEADERBOARD_PATH_FILTERED : ""));
		}

		override public string GetRequestBody(Event evt)
		{
			// GET request doesn't have a body
			return string.Empty;
		}

		override protected ResponseEvent GetResponseEvent(JsonNode responseData, List<KOTRError> errors, Event trigger)
		{
			// The trigger supplies both the type list for parsing and the RequestType copied onto
			// the response on success.
			UserRankingRequest userEvent = (UserRankingRequest)trigger;
			if (errors != null && errors.Count > 0)
			{
				return new UserRankingResponse(errors);
			}
			return new UserRankingResponse(UserRanking.Parse(responseData, userEvent.LeaderboardList), userEvent.RequestType);
		}
	}		  
}
