/*
 * Looks up the instance account tied to a master account with a GET request and reduces the reply
 * to one account name, instance id and instance account id. The path carries the master id, the
 * master session id and the current locale.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Service;

namespace Belvevik.Kotr.Controller
{
	public class GetInstanceAccountsCommand : BasePlatformCommand
	{
		/// <summary>
		/// Filled in order with MasterID, MasterSessionID and KotrContext.Locale.
		/// </summary>
		static readonly string IA_PATH_FORMAT = "v1/accounts/{0}/instances/{1}?language={2}";

		public GetInstanceAccountsCommand(BaseNetContext context, string platformApiKey) : base(context, platformApiKey)
		{
		}

		override public string HttpMethod(Event evt)
		{
			return GET_METHOD;
		}

		override public string GetPath(Event evt)
		{
			GetInstanceAccountsEvent iaEvent = (GetInstanceAccountsEvent)evt;
			return string.Format(IA_PATH_FORMAT, iaEvent.MasterID, iaEvent.MasterSessionID, KotrContext.Locale );
		}

		override public string GetRequestBody(Event evt)
		{
			return string.Empty;
		}

		override protected ResponseEvent GetResponseEvent(JsonNode responseData, List<KOTRError> errors, Event trigger)
		{
			if (errors != null && errors.Count > 0)
			{
				return new GetInstanceAccountsResponseEvent(errors);
			}

			// the response format is something like:
	  		// {
	  		//		account_name: <string>,
	  		//		instances: [{
	  		//			"instance":<int>,
	  		//			"account_id":<int || guid> 
	  		// 		}]
	  		// }

			string accountName = string.Empty;
			// These defaults are returned unchanged when a field is missing: an empty name,
			// instance 0 and an empty account id.
			int instanceId = 0;
			string instanceAccountId = string.Empty;
		
			if (responseData.HasField("account_name"))
			{
				accountName = responseData["account_name"].str;
			}

			System.Collections.IEnumerator instanceEtor = responseData["instances"].list.GetEnumerator();
			// Only the first entry of instances is read; later entries are ignored, and an empty
			// list leaves the defaults.
			if (instanceEtor.MoveNext())
			{
				JsonNode instanceData = (JsonNode)instanceEtor.Current;
				// Both fields must be present, otherwise neither is taken.
				if (instanceData.HasField("account_id") && instanceData.HasField("instance"))
				{
					instanceId = instanceData["instance"].i;
					instanceAccountId = instanceData["account_id"].str;

				}
			}
			return new GetInstanceAccountsResponseEvent(accountName, instanceId, instanceAccountId);
		}
	}		  
}
