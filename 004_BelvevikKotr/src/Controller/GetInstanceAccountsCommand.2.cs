/*
 * Fetches the instance accounts of a master account with a GET, passing the master session id in
 * the query string. Only the first element of the accounts array is read, and its name, instance
 * id and account id form the response. Error lists pass straight through. A parse exception is
 * logged to the UI log and returned as one error with code -2.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model;
using Belvevik.RoboPuppy;
using Belvevik.Lumberjack;
using System.Collections.Generic;


namespace Belvevik.Kotr.Controller
{
	public class GetInstanceAccountsCommand : BasePlatformCommand
	{
		public GetInstanceAccountsCommand( BaseNetContext context, string platformApiKey )
			: base( context, platformApiKey )
		{
		}
		
		public override string GetPath( Event evt )
		{
			var instanceAccountsEvent = (GetInstanceAccountsEvent)evt;
			return string.Format( "v1/accounts/{0}/instance_accounts?session_id={1}", instanceAccountsEvent.MasterID, instanceAccountsEvent.MasterSessionID );
		}
		
		public override string HttpMethod( Event evt )
		{
			return GET_METHOD;
		}
		
		public override string GetRequestBody( Event evt )
		{
			return string.Empty;
		}

		protected override ResponseEvent GetResponseEvent( JsonNode responseData, List<KOTRError> errors, Event trigger )
		{
			if( null != errors && errors.Count > 0 )
			{
				return new GetInstanceAccountsResponseEvent( errors );
			}
			else
			{
				string accountName;
				int instanceId;
				string accountId;
				try
				{
					// Only index 0 is used, so any further accounts in the array are ignored.
					accountName = responseData["accounts"][0]["name"].str;
					instanceId = responseData["accounts"][0]["instance_id"].i;
					accountId = responseData["accounts"][0]["account_id"].str;

					ResponseEvent responseEvent = new GetInstanceAccountsResponseEvent( accountName, instanceId,accountId );
					return responseEvent;
				}
				catch (System.Exception e)
				{
					// Unlike the other commands here, this logs the exception and its stack trace
					// rather than the reply's key names.
					Logger.LogUi( Lumberjack.LogLevel.ERROR, "Unable to parse out account name for instance accounts::" + e.ToString() + "\n" + e.StackTrace );
					KOTRError parseError = new KOTRError( -2, string.Empty, "UNABLE TO PARSE GET_INSTANCE_ACCOUNT DATA");
					List<KOTRError> errorList = new List<KOTRError>(1);
					errorList.Add( parseError );
					ResponseEvent responseEvent = new GetInstanceAccountsResponseEvent( errorList );
					return responseEvent;
				}
			}
		}
	}
}
