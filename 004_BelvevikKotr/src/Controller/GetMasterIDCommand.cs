/*
 * Resolves a master session id to its master account id with a GET request.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model;
using Belvevik.RoboPuppy;
using System.Collections.Generic;

namespace Belvevik.Kotr.Controller
{
	public class GetMasterIDCommand : BasePlatformCommand
	{
		static readonly string GET_MASTERID_PATH_FORMAT = "v1/accounts?session_id={0}";

		public GetMasterIDCommand(BaseNetContext context, string platformApiKey) : base(context, platformApiKey)
		{
		}

		override public string HttpMethod(Event evt)
		{
			return GET_METHOD;
		}

		override public string GetPath(Event evt)
		{
			GetMasterIDEvent idEvent = (GetMasterIDEvent)evt;
			return string.Format(GET_MASTERID_PATH_FORMAT, idEvent.MasterSessionID);
		}

		override public string GetRequestBody(Event evt)
		{
			// GET request doesn't have a body
			return string.Empty;
		}

		override protected ResponseEvent GetResponseEvent(JsonNode responseData, List<KOTRError> errors, Event trigger)
		{
			if (errors != null && errors.Count > 0)
			{
				return new GetMasterIDResponseEvent(errors);
			}
			string masterId = string.Empty;
			// The id comes from the first element of entities; later elements are ignored.
			System.Collections.IEnumerator idEtor = responseData["entities"].list.GetEnumerator();
			if (idEtor.MoveNext())
			{
				JsonNode masterIdData = (JsonNode)idEtor.Current;
				if(masterIdData.HasField("id"))
				{
					masterId = masterIdData["id"].str;
				}
			}
			// An empty masterId is returned when entities is empty or its first element has no id,
			// and this still counts as success, not an error.
			return new GetMasterIDResponseEvent(masterId);
		}
	}
}
