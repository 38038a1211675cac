using Belvevik.Server.Core;
using Belvevik.Server.Api;
using Belvevik.Server.Core.Utils;
using Belvevik.Server.Network;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Utility;
using System;

namespace Belvevik.Kotr.Service
{
	/// <summary>
	/// Service for Alliance Info. Lists available alliances and creates new ones.
	/// </summary>
	public class AllianceInfoService : InfoService<AllianceInfo>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Belvevik.Kotr.Service.AllianceInfoService"/> class.
		/// </summary>
		/// <param name="context">The context for this service to use.</param>
		public AllianceInfoService(ServerContext context) : base(context, GameServerEndpoints.INFO_ALLIANCE)
		{
			// Each alliance list that arrives as a model is added to this service's items.
			Models.RegisterModelListener<InfoContainer<AllianceInfo>>(HandleAllianceInfos);
		}

		/// <summary>
		/// Create an Alliance based on the passed-in name.
		/// </summary>
		/// <param name="allianceName">Alliance Classic name to use when creating the alliance.</param>
		public void CreateAlliance(string allianceName, CallbackContainer<string> callbacks)
		{
			FireAllianceRequest(GameServerEndpoints.ALLIANCE_CREATE, null, allianceName, callbacks);
		}

		/// <summary>
		/// Join an Alliance based on the passed-in ID.
		/// </summary>
		/// <param name="allianceId">Alliance Go ID for the Alliance Classic to join.</param> 
		public void JoinAlliance(string allianceId, CallbackContainer<string> callbacks)
		{
			FireAllianceRequest(GameServerEndpoints.ALLIANCE_JOIN, new string[] { allianceId }, null, callbacks);
		}

		/// <summary>
		/// Accept and allow a user to join an Alliance Classic during application selection.
		/// </summary>
		/// <param name="userId">User Id for the new alliance member candidate.</param> 
		public void AcceptAllianceMember(string userId, CallbackContainer<string> callbacks)
		{
			FireAllianceRequest(GameServerEndpoints.ALLIANCE_ACCEPT, new string[] { userId }, null, callbacks);
		}

		/// <summary>
		/// Decline and do not allow a user to join the Alliance Classic during application selection.
		/// </summary>
		/// <param name="userId">User Id for the new alliance member.</param>
		public void RejectAllianceMember(string userId, CallbackContainer<string> callbacks)
		{
			FireAllianceRequest(GameServerEndpoints.ALLIANCE_REJECT, new string[] { userId }, null, callbacks);			
		}

		/// <summary>
		/// Leave the current Alliance Classic.
		/// </summary>
		public void LeaveAlliance(CallbackContainer<string> callbacks)
		{
			FireAllianceRequest(GameServerEndpoints.ALLIANCE_LEAVE, null, null, callbacks);
		}

		/// <summary>
		/// Kick a member from your Alliance Classic.
		/// </summary>
		/// <param name="userId">User Id for the member to kick.</param>
		public void KickFromAlliance(string userId, CallbackContainer<string> callbacks)
		{
			FireAllianceRequest(GameServerEndpoints.ALLIANCE_KICK, new string[] { userId }, null, callbacks);
		}

		/// <summary>
		/// Determine if an Alliance can be Joined, Formed or Quit (based on Kingdom level).
		/// </summary>
		/// <returns><c>true</c>, if alliance join was cased, <c>false</c> otherwise.</returns>
		public bool CanJoinAlliance() 
		{
			Kingdom kingdom = Models.FetchModel<Kingdom>();
			// A Kingdom exactly at AllianceLevelMin passes; for example, a minimum of 5 lets level
			// 5 join.
			return kingdom.Level >= Models.FetchModel<StaticModel>().Config.AllianceConfig.AllianceLevelMin;			
		}

		/// <summary>
		///  Send the Alliance Request to the Game Server.
		/// </summary>
		/// <param name="endpoint">Endpoint to Call.</param>
		/// <param name="urlArgs">Arguements for the endpoint.</param>
		/// <param name="allianceId">Alliance name sent in the request body, used when creating.</param>
		private void FireAllianceRequest(string endpoint, string[] urlArgs, string allianceId, CallbackContainer<string> callbacks)
		{
			// Endpoints with placeholders get their arguments through string.Format, e.g.
			// "alliance/{0}/join" with "42" gives "alliance/42/join".
			string formattedEndpoint = endpoint;

			// With no arguments the endpoint is used as it is, so braces in it are never
			// formatted.
			if (urlArgs != null && urlArgs.Length > 0)
			{
				formattedEndpoint = string.Format(endpoint, urlArgs);
			}

			// The cast assumes the default game server request is a PostRequest; any other type
			// throws here.
			PostRequest request = Dispatcher.GetDefaultGameServerRequest(formattedEndpoint);
			
			// Some endpoints take a name (create)
			JsonNode body = new JsonNode (JsonNode.Type.OBJECT);
			// Only create passes a name; for the other calls the body stays an empty JSON object.
			if (allianceId != null) 
			{
				// The server takes alliance_name (secondary_name)
				body.AddField ("alliance_name", allianceId);
    		}
			request.Body = body.print();

			Dispatcher.DispatchRequest(request, delegate(bool requestSuccessful) 
			{
				if (requestSuccessful) 
				{
					// The update event is raised before the caller's callbacks, and only on
					// success.
					AllianceEvents.TriggerAllianceUpdate();
					if (callbacks != null) {
						// Passes the name sent in the body, which is null for every call except
						// create.
						callbacks.OnSuccess(allianceId);
					}
				}
				else
				{
					LogUtils.LogWarning("Alliance Service: Alliance request {0} failed.", formattedEndpoint);
					if (callbacks != null) {
						// The error is looked up by the request's Uid.
						callbacks.OnError(Errors.FetchError(request.Uid));
					}
				}
			});
		}		

		/// <summary>
		/// Handles the alliance list responses from Server. Adds container into Services and Models.
		/// </summary>
		/// <param name="model">Model.</param>
		private void HandleAllianceInfos(GSModel model)
		{
			// If the model is not an InfoContainer<AllianceInfo>, the as cast gives null and
			// reading Data throws.
			InfoContainer<AllianceInfo> infoContainer = model as InfoContainer<AllianceInfo>;
			AddItems(infoContainer.Data);	
		}
	}
}
