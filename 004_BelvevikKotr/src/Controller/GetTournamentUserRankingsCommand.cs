/*
 * Fetches ranking data in one tournament for a set of users with a single GET. GetPath joins the
 * user ids with commas into the last path segment. GetRequestBody adds a round filter only when
 * one is given, and Execute sends it as a query string. GetResponseEvent turns the "ranking" node
 * into TournamentRankings, or passes server errors through unchanged.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using Belvevik.RoboPuppy;
using System.Collections.Generic;
namespace Belvevik.Kotr.Controller
{
	public class GetTournamentUserRankingsCommand : BasePlatformCommand
	{
		public GetTournamentUserRankingsCommand(BaseCommand.BaseNetContext context) : base(context, string.Empty)
		{
		}
		public override string HttpMethod(Event evt)
		{
			return BasePlatformCommand.GET_METHOD;
		}
		public override string GetPath(Event evt)
		{
			GetTournamentUserRankingsEvent getTournamentUserRankingsEvent = (GetTournamentUserRankingsEvent)evt;
			// For example, Users ["u1","u2","u3"] with Id 7 gives
			// "v1/tournaments/kotr/7/u1,u2,u3". The ids are not encoded, so a comma inside an id
			// would split it.
			string str = string.Join(",", getTournamentUserRankingsEvent.Users.ToArray());
			return string.Format("v1/tournaments/kotr/{0}/{1}", getTournamentUserRankingsEvent.Id, str);
		}
		public override void Execute(Event evt)
		{
			this.context.RequestMaker.DoGetOnly(string.Format("{0}{1}?{2}", this.context.BaseUrl, this.GetPath(evt), this.GetRequestBody(evt)), new ResponseHandlerDelegate(this.ResponseHandler), base.GetRequestTimeoutTolerance(), base.GetRequestRetryTolerance(), false, new object[0]);
		}
		public override string GetRequestBody(Event evt)
		{
			GetTournamentUserRankingsEvent getTournamentUserRankingsEvent = (GetTournamentUserRankingsEvent)evt;
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			// Only a positive Round is sent. With Round 0 the dictionary stays empty, and the
			// query after "?" carries no parameters.
			if (getTournamentUserRankingsEvent.Round > 0)
			{
				dictionary.Add("round", getTournamentUserRankingsEvent.Round.ToString());
			}
			return Utils.GetUrlEncodedString(dictionary);
		}
		protected override ResponseEvent GetResponseEvent(JsonNode responseData, List<KOTRError> errors, Event trigger)
		{
			if (errors != null && errors.Count > 0)
			{
				return new GetTournamentUserRankingsResponseEvent(errors);
			}
			// On success the reply must contain "ranking"; it is read without a HasField check.
			return new GetTournamentUserRankingsResponseEvent(TournamentRankings.FromJson(responseData["ranking"]));
		}
	}
}
