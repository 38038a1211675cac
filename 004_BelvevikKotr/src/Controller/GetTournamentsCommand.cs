/*
 * Lists the tournaments for a user in one game instance with a GET request. The instance and user
 * ids go into the path. The only query parameter says whether past tournaments are included.
 * Execute joins path and query onto BaseUrl, and GetResponseEvent parses the "tournaments" node or
 * passes server errors through unchanged.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using Belvevik.RoboPuppy;
using System.Collections.Generic;
namespace Belvevik.Kotr.Controller
{
	public class GetTournamentsCommand : BasePlatformCommand
	{
		public GetTournamentsCommand(BaseCommand.BaseNetContext context) : base(context, string.Empty)
		{
		}
		public override string HttpMethod(Event evt)
		{
			return BasePlatformCommand.GET_METHOD;
		}
		public override string GetPath(Event evt)
		{
			GetTournamentsEvent getTournamentsEvent = (GetTournamentsEvent)evt;
			// Gives "v1/tournaments/kotr/{instance}/{user}", the same prefix that
			// GetTournamentResultsCommand extends with a tournament id.
			return string.Format("v1/tournaments/kotr/{0}/{1}", getTournamentsEvent.InstanceId, getTournamentsEvent.UserId);
		}
		public override void Execute(Event evt)
		{
			this.context.RequestMaker.DoGetOnly(string.Format("{0}{1}?{2}", this.context.BaseUrl, this.GetPath(evt), this.GetRequestBody(evt)), new ResponseHandlerDelegate(this.ResponseHandler), base.GetRequestTimeoutTolerance(), base.GetRequestRetryTolerance(), false, new object[0]);
		}
		public override string GetRequestBody(Event evt)
		{
			GetTournamentsEvent getTournamentsEvent = (GetTournamentsEvent)evt;
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			// The flag is sent as "1" or "0" rather than "true" or "false": IncludePast true gives
			// include_past=1.
			dictionary.Add("include_past", (!getTournamentsEvent.IncludePast) ? "0" : "1");
			return Utils.GetUrlEncodedString(dictionary);
		}
		protected override ResponseEvent GetResponseEvent(JsonNode responseData, List<KOTRError> errors, Event trigger)
		{
			if (errors != null && errors.Count > 0)
			{
				return new GetTournamentsResponseEvent(errors);
			}
			// A successful reply must contain "tournaments", since it is read without a check.
			return new GetTournamentsResponseEvent(Tournaments.FromJson(responseData["tournaments"]));
		}
	}
}
