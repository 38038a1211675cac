/*
 * Builds a GET request for one leaderboard ranking and turns the server's reply into a
 * UserRankingResponse. Execute joins the context's BaseUrl, the path from GetPath and the
 * URL-encoded query from GetRequestBody, then passes the URL to the request maker with
 * ResponseHandler as the callback. GetResponseEvent later maps either the error list or the JSON
 * into the response event. Every override casts the incoming Event to UserRankingRequest, so they
 * must only be called with that type.
 */
using System.Collections.Generic;

using Belvevik.RoboPuppy;

using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;

namespace Belvevik.Kotr.Controller
{
	public class UserRankingCommand : BasePlatformCommand
	{
		public UserRankingCommand(BaseNetContext context) : base(context ,string.Empty)
		{}

		public override string GetPath (Event evt)
		{
			UserRankingRequest request = (UserRankingRequest)evt;
			// The request type's enum name is lowercased into the path, so a RequestType named
			// PLAYER with Id 42 gives "v1/leaderboards/kotr/player/42".
			return string.Format("v1/leaderboards/kotr/{0}/{1}", request.RequestType.ToString().ToLowerInvariant(), request.Id); 
		}

		public override string HttpMethod(Event evt)
		{
			return GET_METHOD;
		}

		public override void Execute(Event evt)
		{
			string body = GetRequestBody(evt);

			// GET carries no body, so the encoded parameters are appended as the query string
			// after '?'.
			context.RequestMaker.DoGetOnly(string.Format("{0}{1}?{2}", context.BaseUrl, GetPath(evt), body), 
				ResponseHandler, GetRequestTimeoutTolerance(), GetRequestRetryTolerance());
		}

		public override string GetRequestBody (Event evt)
		{
			UserRankingRequest request = (UserRankingRequest)evt;			 
			Dictionary<string, string> data = new Dictionary<string, string>(6);
			data.Add("instance_id", request.InstanceId.ToString());
			data.Add("filter", request.FilterType.ToString().ToLowerInvariant());
            // The "leaderboards" parameter is left out entirely when the list is empty; otherwise
            // it is one comma-joined value, such as two types giving "a,b".
            if (request.LeaderboardList.Count > 0)
            {
                List<string> list = new List<string>(request.LeaderboardList.Count);

                foreach(var leaderboardType in request.LeaderboardList)
                {
                    list.Add(leaderboardType.ToString().ToLowerInvariant());
                }
                data.Add("leaderboards", string.Join(",",list.ToArray()));
            }
            // "match_level" is only sent when the flag is true, so the value sent is "1".
            if (request.LimitToPlayerLevel)
            {
                data.Add("match_level", request.LimitToPlayerLevel ? "1" : "0");
            }
            return Utils.GetUrlEncodedString(data);
		}

		protected override ResponseEvent GetResponseEvent (JsonNode responseData, List<KOTRError> errors, Event trigger)
		{
			// Any reported error wins, and no JSON parsing is attempted.
			if (errors != null && errors.Count > 0)
			{
				return new UserRankingResponse(errors);
			}
			
			// The type defaults to PLAYER when the "type" field is missing or holds any string
			// other than "player" or "alliance".
			LeaderboardRequestType requestType = LeaderboardRequestType.PLAYER;
			if (responseData.HasField("type"))
			{
				string type = responseData.GetField("type").str;
				if (type.Equals("player"))
				{
					requestType = LeaderboardRequestType.PLAYER;
				}
				else if (type.Equals("alliance"))
				{
					requestType = LeaderboardRequestType.ALLIANCE;
				}
			}
			return new UserRankingResponse(UserRanking.FromJson(responseData), requestType);
        }
	}
}
