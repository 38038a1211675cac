/*
 * Creates a master session by POSTing form-encoded credentials, login method, channel, client
 * platform and the device's unique identifier to v1/sessions. A successful reply fills a new
 * UserAccount with the master session id and master id, plus device credentials when an extra
 * block is present. That account is wrapped in a CreateMasterSessionExResponseEvent. Error lists
 * pass straight through. A parse exception becomes one logged error with code -2 that lists the
 * reply's top-level keys.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Utility;
using Belvevik.RoboPuppy;
using Belvevik.Lumberjack;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Belvevik.Kotr.Controller
{
	public class CreateMasterSessionExCommand : BasePlatformCommand
	{
		public CreateMasterSessionExCommand( BaseNetContext context, string platformApiKey )
			: base( context, platformApiKey )
		{
		}
		
		public override string GetPath( Event evt )
		{
			return "v1/sessions";
		}

		public override string HttpMethod( Event evt )
		{
			return POST_METHOD;
		}
		
		public override string GetRequestBody( Event evt )
		{
			CreateMasterSessionExEvent request = (CreateMasterSessionExEvent)evt;
			var fieldsToSend = new Dictionary<string, string>( 4 );
			string userName = string.Empty;	
			// Colons are stripped first, so "ab:c" is sent as "abc". A name made only of colons
			// ends up empty and falls back to the e-mail, which is stripped the same way.
			userName = request.Accountinfo.ExtraUserName.Replace( ":", "" );
			if( string.IsNullOrEmpty( userName ) )
			{
				userName = request.Accountinfo.EMail.Replace( ":", "" );
			}
			string password = request.Accountinfo.Password;
			fieldsToSend.Add( "username", userName );
			fieldsToSend.Add( "password", password );
			fieldsToSend.Add( "method", request.Accountinfo.LoginSource );
			fieldsToSend.Add( "channel", request.Accountinfo.SourceChannel );
            // The partner tracking id is added only when it is not the empty string.
            if (request.Accountinfo.AquisitionPartnerTrackingID != string.Empty)
            {
                fieldsToSend.Add("partner_tracking_id", request.Accountinfo.AquisitionPartnerTrackingID.ToString());
            }

            // Each listed client platform maps to a fixed platform string. Any other value is sent
            // as "unknown".
            switch (request.Accountinfo.LoginClientPlatform)
            {
                case UserAccount.ClientPlatform.iOS:
                    fieldsToSend.Add("platform", "iphone");
                    break;
                case UserAccount.ClientPlatform.GooglePlay:
                    fieldsToSend.Add("platform", "googleapp");
                    break;
                case UserAccount.ClientPlatform.Amazon:
                    fieldsToSend.Add("platform", "amazonapp");
                    break;
                case UserAccount.ClientPlatform.WindowsUniversal:
                    fieldsToSend.Add("platform", "windowsstoreapp");
                    break;
                case UserAccount.ClientPlatform.DesktopBrowser:
                    fieldsToSend.Add("platform", "webplayer");
                    break;
                case UserAccount.ClientPlatform.OSX:
                    fieldsToSend.Add("platform", "OSX");
                    break;
                default:
                    fieldsToSend.Add("platform", "unknown");
                    break;
            }

            // Unity's device identifier is sent with every session request built here.
            fieldsToSend.Add("device_id", SystemInfo.deviceUniqueIdentifier);

            if (!string.IsNullOrEmpty(request.Accountinfo.AuthDevice))
            {
                fieldsToSend.Add("auth_device", request.Accountinfo.AuthDevice);
            }

			return Utils.GetUrlEncodedString( fieldsToSend );
		}

		protected override ResponseEvent GetResponseEvent( JsonNode responseData, List<KOTRError> errors, Event trigger )
		{
			// A non-empty error list wins, and responseData is not read at all in that case.
			if( null != errors && errors.Count > 0 )
			{
				return new CreateMasterSessionExResponseEvent( errors );
			}
			else
			{
				UserAccount masterSessionAccount = new UserAccount();
				try
				{
					masterSessionAccount.MasterSessionId = responseData["session_id"].str;
					masterSessionAccount.MasterId = responseData["master_id"].str;
					// When the optional extra block is present, its device_username and
					// device_password are stored as AdHocId and AdHocPassword.
					if (responseData.HasField("extra"))
					{
						masterSessionAccount.AdHocId = responseData["extra"]["device_username"].str;
						masterSessionAccount.AdHocPassword = responseData["extra"]["device_password"].str;
					}

					ResponseEvent responseEvent = new CreateMasterSessionExResponseEvent( masterSessionAccount );
					return responseEvent;
				}
				catch (System.Exception e)
				{
					// Only key names are collected for the log, for example
					// "session_id,master_id," when a nested field failed to parse.
					string fields = string.Empty;
					if(responseData != null)
					{
						foreach(object key in responseData.keys)
						{
							fields += key.ToString() + ",";
						}
					}
					string message = string.Format("CreateMobileMasterSessionCommand:GetResponseEvent JSON parsing exception. Fields: {0} --- Exception: {1} ", fields, e.ToString());
					Logger.LogCommand( LogLevel.ERROR, message);
					KOTRError parseError = new KOTRError( -2, string.Empty, "UNABLE TO PARSE CREATE_MASTER SESSION ID");
					List<KOTRError> errorList = new List<KOTRError>(1);
					errorList.Add( parseError );
					ResponseEvent responseEvent = new CreateMasterSessionExResponseEvent( errorList );
					return responseEvent;
				}
			}
		}
	}
}
