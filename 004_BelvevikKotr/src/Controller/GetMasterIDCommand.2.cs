/*
 * Resolves a master session id to the account's master id with an HTTP GET on "v1/sessions/{id}".
 * The request has no body. The reply is read from the nested field account.master_id.
 * Server-reported errors pass straight through. A reply that cannot be read this way is logged and
 * turned into one synthetic error, so callers always get a GetMasterIDResponseEvent rather than an
 * exception.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using Belvevik.Lumberjack;
using Belvevik.RoboPuppy;
using System;
using System.Collections.Generic;
namespace Belvevik.Kotr.Controller
{
	public class GetMasterIDCommand : BasePlatformCommand
	{
		public GetMasterIDCommand(BaseCommand.BaseNetContext context, string platformApiKey) : base(context, platformApiKey)
		{
		}
		public override string GetPath(Event evt)
		{
			GetMasterIDEvent getMasterIDEvent = (GetMasterIDEvent)evt;
			return string.Format("v1/sessions/{0}", getMasterIDEvent.MasterSessionID);
		}
		public override string HttpMethod(Event evt)
		{
			return BasePlatformCommand.GET_METHOD;
		}
		public override string GetRequestBody(Event evt)
		{
			return string.Empty;
		}
		protected override ResponseEvent GetResponseEvent(JsonNode responseData, List<KOTRError> errors, Event trigger)
		{
			if (errors != null && errors.Count > 0)
			{
				return new GetMasterIDResponseEvent(errors);
			}
			ResponseEvent result;
			try
			{
				// If either "account" or "master_id" is missing or not of the expected shape, the
				// lookup throws, and the catch below turns that into an error event.
				string str = responseData["account"]["master_id"].str;
				result = new GetMasterIDResponseEvent(str);
				return result;
			}
			catch (Exception ex)
			{
				string message = string.Format("GetMasterIDCommand:GetResponseEvent JSON parsing exception. Fields: {0} --- Exception: {1} ", responseData, ex.ToString());
				Logger.LogCommand(LogLevel.ERROR, message);
				// The code -2 and fixed text mark a local parse failure, as distinct from errors
				// the server returned; the full response and exception go to the log first.
				KOTRError item = new KOTRError(-2, string.Empty, "UNABLE TO PARSE GET_MASTER ID");
				List<KOTRError> list = new List<KOTRError>(1);
				list.Add(item);
				result = new GetMasterIDResponseEvent(list);
			}
			return result;
		}
	}
}
