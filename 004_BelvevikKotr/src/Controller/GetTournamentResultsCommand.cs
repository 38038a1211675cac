/*
 * Loads one tournament's results for a user, together with any chest definitions the server sends
 * with them. GetPath places the instance, user and tournament ids in the path. GetRequestBody
 * builds the paging and optional round parameters, and Execute sends them as a GET query.
 * GetResponseEvent gathers the chests and builds a Tournament from the "config" and "results"
 * subnodes of "tournament".
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using Belvevik.RoboPuppy;
using System;
using System.Collections;
using System.Collections.Generic;
namespace Belvevik.Kotr.Controller
{
	public class GetTournamentResultsCommand : BasePlatformCommand
	{
		public GetTournamentResultsCommand(BaseCommand.BaseNetContext context) : base(context, string.Empty)
		{
		}
		public override string HttpMethod(Event evt)
		{
			return BasePlatformCommand.GET_METHOD;
		}
		public override string GetPath(Event evt)
		{
			GetTournamentResultsEvent getTournamentResultsEvent = (GetTournamentResultsEvent)evt;
			// The segment order is instance, user, then tournament id, e.g.
			// "v1/tournaments/kotr/3/u9/t5".
			return string.Format("v1/tournaments/kotr/{0}/{1}/{2}", getTournamentResultsEvent.InstanceId, getTournamentResultsEvent.UserId, getTournamentResultsEvent.Id);
		}
		public override void Execute(Event evt)
		{
			this.context.RequestMaker.DoGetOnly(string.Format("{0}{1}?{2}", this.context.BaseUrl, this.GetPath(evt), this.GetRequestBody(evt)), new ResponseHandlerDelegate(this.ResponseHandler), base.GetRequestTimeoutTolerance(), base.GetRequestRetryTolerance(), false, new object[0]);
		}
		public override string GetRequestBody(Event evt)
		{
			GetTournamentResultsEvent getTournamentResultsEvent = (GetTournamentResultsEvent)evt;
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			// A Round of zero or less leaves "round" out of the query, so the server applies its
			// own default. Start and count are always sent, even when they are zero.
			if (getTournamentResultsEvent.Round > 0)
			{
				dictionary.Add("round", getTournamentResultsEvent.Round.ToString());
			}
			dictionary.Add("start", getTournamentResultsEvent.Start.ToString());
			dictionary.Add("count", getTournamentResultsEvent.Count.ToString());
			return Utils.GetUrlEncodedString(dictionary);
		}
		protected override ResponseEvent GetResponseEvent(JsonNode responseData, List<KOTRError> errors, Event trigger)
		{
			if (errors != null && errors.Count > 0)
			{
				return new GetTournamentResultsResponseEvent(errors);
			}
			List<ChestDefinition> chests = new List<ChestDefinition>();
			// A reply without "chests", or with an empty array, yields an empty list rather than
			// null.
			if (responseData.HasField("chests"))
			{
				ArrayList chestsJson = responseData["chests"].list;
				if (chestsJson.Count > 0)
				{
					foreach (JsonNode chestJson in chestsJson)
					{
						// JSON null entries inside the array are skipped, so the list holds only
						// parsed definitions: for example, [chestA, null, chestB] gives two
						// chests.
						if (chestJson.type != JsonNode.Type.NULL)
						{
							chests.Add(ChestDefinition.FromJson(chestJson));
						}
					}
				}
			}
			// Both "tournament.config" and "tournament.results" are read without checks, so a
			// successful reply must include them.
			return new GetTournamentResultsResponseEvent(Tournament.FromJson(responseData["tournament"]["config"], responseData["tournament"]["results"]), chests);
		}
	}
}
