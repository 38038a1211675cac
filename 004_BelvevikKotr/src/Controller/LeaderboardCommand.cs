/*
 * Requests one or more leaderboards in a single GET call. GetPath turns the requested leaderboard
 * types into a comma-separated path segment. GetRequestBody builds the query from the instance,
 * the request type and the filter, plus optional level, account, paging and realm parameters.
 * GetResponseEvent works out whether the reply is for players or alliances and hands the whole
 * response to Leaderboard.FromJson.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using Belvevik.RoboPuppy;
using System;
using System.Collections.Generic;
namespace Belvevik.Kotr.Controller
{
	public class LeaderboardCommand : BasePlatformCommand
	{
		public LeaderboardCommand(BaseCommand.BaseNetContext context) : base(context, string.Empty)
		{
		}
		public override string GetPath(Event evt)
		{
			LeaderboardsRequest leaderboardsRequest = (LeaderboardsRequest)evt;
			// The list is presized to the number of requested types, since each type adds exactly
			// one entry.
			List<string> list = new List<string>(leaderboardsRequest.LeaderboardTypeList.Count);
			foreach (LeaderboardType current in leaderboardsRequest.LeaderboardTypeList)
			{
				// Each enum name is lowercased with the invariant culture, so the path text does
				// not depend on the device locale; the names are then comma-joined into one
				// segment.
				list.Add(current.ToString().ToLowerInvariant());
			}
			return string.Format("v1/leaderboards/kotr/leaderboards/{0}", string.Join(",", list.ToArray()));
		}
		public override string HttpMethod(Event evt)
		{
			return BasePlatformCommand.GET_METHOD;
		}
		public override void Execute(Event evt)
		{
			this.context.RequestMaker.DoGetOnly(string.Format("{0}{1}?{2}", this.context.BaseUrl, this.GetPath(evt), this.GetRequestBody(evt)), new ResponseHandlerDelegate(this.ResponseHandler), base.GetRequestTimeoutTolerance(), base.GetRequestRetryTolerance(), false, new object[0]);
		}
		public override string GetRequestBody(Event evt)
		{
			LeaderboardsRequest leaderboardsRequest = (LeaderboardsRequest)evt;
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			// Instance, type and filter are always sent. The two enums are sent as their
			// lowercased names, matching the form used in the path.
			dictionary.Add("instance_id", leaderboardsRequest.InstanceId.ToString());
			dictionary.Add("type", leaderboardsRequest.RequestType.ToString().ToLowerInvariant());
			dictionary.Add("filter", leaderboardsRequest.FilterType.ToString().ToLowerInvariant());
			// "match_level" is added only when LimitToPlayerLevel is true, so the value written
			// inside is always "1"; when it is false the key is omitted.
			if (leaderboardsRequest.LimitToPlayerLevel)
			{
				dictionary.Add("match_level", (!leaderboardsRequest.LimitToPlayerLevel) ? "0" : "1");
			}
			if (!string.IsNullOrEmpty(leaderboardsRequest.AccountId))
			{
				dictionary.Add("account_id", leaderboardsRequest.AccountId);
			}
			// Zero or negative Start and Count are omitted, so the server's own paging defaults
			// apply. For example, Start 0 and Count 50 send only count=50.
			if (leaderboardsRequest.Start > 0)
			{
				dictionary.Add("start", leaderboardsRequest.Start.ToString());
			}
			if (leaderboardsRequest.Count > 0)
			{
				dictionary.Add("count", leaderboardsRequest.Count.ToString());
			}
			// The realm and account id are sent only when non-empty, and null counts as empty
			// here.
			if (!string.IsNullOrEmpty(leaderboardsRequest.RealmId))
			{
				dictionary.Add("realm", leaderboardsRequest.RealmId);
			}
			return Utils.GetUrlEncodedString(dictionary);
		}
		protected override ResponseEvent GetResponseEvent(JsonNode responseData, List<KOTRError> errors, Event trigger)
		{
			if (errors != null && errors.Count > 0)
			{
				return new LeaderboardsResponse(errors);
			}
			// PLAYER is the fallback: a missing "type", or any value other than exactly "player"
			// or "alliance" (the comparison is case-sensitive), leaves the request type as PLAYER.
			LeaderboardRequestType requestType = LeaderboardRequestType.PLAYER;
			if (responseData.HasField("type"))
			{
				string str = responseData.GetField("type").str;
				if (str.Equals("player"))
				{
					requestType = LeaderboardRequestType.PLAYER;
				}
				else if (str.Equals("alliance"))
				{
					requestType = LeaderboardRequestType.ALLIANCE;
				}
			}
			// The whole response node is passed to Leaderboard.FromJson rather than a subfield, so
			// the parser reads the fields it needs from the top level.
			return new LeaderboardsResponse(Leaderboard.FromJson(responseData), requestType);
		}
	}
}
