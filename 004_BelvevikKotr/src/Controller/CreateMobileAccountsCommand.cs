/*
 * Registers a new account by POSTing form-encoded data from the event's UserAccount to
 * v1/accounts. Optional name, email and auth_device fields are added only when non-empty, while
 * force_unique is always sent as "1". A successful reply is read into a new UserAccount: the
 * master id, the instance account's id, instance id and name, plus device credentials from an
 * optional extra block. A parse exception is logged with the reply's top-level keys and returned
 * as a single error with code -2.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Utility;
using Belvevik.Lumberjack;
using Belvevik.RoboPuppy;
using System.Collections.Generic;
using System;

namespace Belvevik.Kotr.Controller
{
	public class CreateMobileAccountsCommand : BasePlatformCommand
	{
		public CreateMobileAccountsCommand( BaseNetContext context, string platformApiKey )
			: base( context, platformApiKey )
		{
		}

		public override string HttpMethod( Event evt )
		{
			return POST_METHOD;
		}

		public override string GetPath( Event evt )
		{
			return "v1/accounts";
		}

		public override string GetRequestBody( Event evt )
		{
			CreateMobileAccountsEvent request = (CreateMobileAccountsEvent)evt;
			var fieldsToSend = new Dictionary<string, string>( 4 );
			fieldsToSend.Add( "source",request.Account.LoginSource.ToString() );
			fieldsToSend.Add( "instance_id", request.Account.InstanceId.ToString() );
			// Colons are stripped from the extra user name, so "x:y" is sent as "xy"; the password
			// is sent unchanged.
			fieldsToSend.Add( "extra_username", request.Account.ExtraUserName.Replace( ":", string.Empty ) );
			fieldsToSend.Add( "password", request.Account.Password );
			// A null or empty name or e-mail is omitted rather than sent as a blank field.
			if ( !string.IsNullOrEmpty( request.Account.UserName ) )
			{
				fieldsToSend.Add( "name", request.Account.UserName );
			}
			if (!string.IsNullOrEmpty(request.Account.EMail))
			{
				fieldsToSend.Add("email", request.Account.EMail);
			}
			fieldsToSend.Add("force_unique", "1");
            fieldsToSend.Add("source_channel", request.Account.SourceChannel);
            // source_channel and source_partner_id are always sent; the latter is the text form of
            // AquisitionPartnerID.
            fieldsToSend.Add("source_partner_id", request.Account.AquisitionPartnerID.ToString());
            if (!string.IsNullOrEmpty(request.Account.AuthDevice))
            {
                fieldsToSend.Add("auth_device", request.Account.AuthDevice);
            }
            return Utils.GetUrlEncodedString( fieldsToSend );
		}

		protected override ResponseEvent GetResponseEvent( JsonNode responseData, List<KOTRError> errors, Event trigger )
		{
			if( null != errors && errors.Count > 0 )
			{
				return new CreateMobileAccountsResponseEvent( errors );
			}
			else
			{
				UserAccount account = new UserAccount();
				
				try
				{
					account.MasterId = responseData.GetField( "master_id" ).str;
					// These fields are read from the nested instance_account object. Any exception
					// while reading them is caught below and turned into a parse error.
					JsonNode instanceAccount = responseData.GetField( "instance_account" );
					account.InstanceAccountId = instanceAccount.GetField( "account_id" ).str;
					account.InstanceId = instanceAccount.GetField( "instance_id" ).i;
					account.UserName = instanceAccount.GetField( "name" ).str;
					if (responseData.HasField("extra"))
					{
						account.AdHocId = responseData["extra"]["device_username"].str;
						account.AdHocPassword = responseData["extra"]["device_password"].str;
					}

					ResponseEvent responseEvent = new CreateMobileAccountsResponseEvent( account );
					return responseEvent;
				}
				catch (System.Exception e)
				{
					string fields = string.Empty;
					if(responseData != null)
					{
						foreach(object key in responseData.keys)
						{
							fields += key.ToString() + ",";
						}
					}
					// The format puts fields at {1} and the exception at {0}, matching the
					// argument order, so the log still reads fields before the exception.
					Logger.LogCommand( Lumberjack.LogLevel.ERROR, string.Format("CreateMobileAccountsCommand:GetResponseEvent JSON parsing exception. Fields: {1} Exception: {0}", e.ToString(), fields));
					KOTRError parseError = new KOTRError( -2, string.Empty, "UNABLE TO PARSE CREATE_ACCOUNT RESPONSE");
					List<KOTRError> errorList = new List<KOTRError>(1);
					errorList.Add( parseError );
					ResponseEvent responseEvent = new CreateMobileAccountsResponseEvent( errorList );
					return responseEvent;
				}
			}
		}
	}
}
