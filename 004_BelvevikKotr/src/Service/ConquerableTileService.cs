/*
 * Keeps client-side lists of shrine tiles for the player's realm and alliance, and sends commander
 * conquer and recall requests to the game server. The constructor registers a listener that caches
 * the latest Kingdom model, and both load methods read that cached kingdom. Each request gets a
 * JSON body and is dispatched asynchronously. On success a load empties its list, refills it from
 * the ShrineTileContainer stored under the request's Uid, then raises an event with that list. Any
 * failure only logs a warning.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Utility;
using Belvevik.Server.Api;
using Belvevik.Server.Core;
using Belvevik.Server.Core.Utils;
using Belvevik.Server.Network;
using Belvevik.Kotr.Events.Server;

namespace Belvevik.Kotr.Service
{
	public class ConquerableTileService : GSService 
	{
		#region private members

		/// <summary>
		/// Holds the last Kingdom pushed to HandleKingdomUpdate. It is null until the first update
		/// arrives, and also null if a pushed model is not a Kingdom.
		/// </summary>
		private Kingdom _kingdom;

		#endregion

		public ConquerableTileService(ServerContext context) : base(context) 
		{
			AllianceConqueredTiles = new List<Tile>();
			RealmTiles = new List<Tile>();

			// Until this listener fires, calls that read _kingdom have no kingdom to use.
			Models.RegisterModelListener<Kingdom>(HandleKingdomUpdate);
		}

		/// <summary>
		/// These two lists are created once and refilled in place. The same instance is passed to
		/// the loaded events, so any held reference sees later reloads.
		/// </summary>
		public List<Tile> RealmTiles { get; private set; }
		public List<Tile> AllianceConqueredTiles { get; private set; }

		#region accessors and modifiers

		private void HandleKingdomUpdate(GSModel model)
		{
			_kingdom = model as Kingdom;
		}

		#endregion

		public void LoadRealmTiles()
		{
			var realmService = Services.GetService<RealmService>();

			Belvevik.Kotr.Model.WorldMap.MapPoint realmPoint = null;

			// Once the realm is loaded, its stored region point takes priority over the kingdom's
			// position.
			if(realmService.RealmIsLoaded)
			{
				realmPoint = realmService.GetRealmData().RealmPoint;
			}
			else
			{
				// This fallback converts the kingdom's tile location into the region that contains
				// it. It needs a cached kingdom.
				realmPoint = Belvevik.Kotr.Utility.MapUtils.TileToRegion(_kingdom.Location);
			}

			var request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.CONQ_TILE_LOAD_SHRINES_TILES);

			var root = new JsonNode(JsonNode.Type.OBJECT);
			root.AddField("region_x", realmPoint.X);
			root.AddField("region_y", realmPoint.Y);
			request.Body = root.print();

			Dispatcher.DispatchRequest(request, delegate(bool requestSuccessful)
			{
				if(requestSuccessful)
				{
					RealmTiles.Clear();
					// The response tiles are read from the container registered under this
					// request's Uid, not from the callback.
					RealmTiles.AddRange(Models.PopVolatileModel<ShrineTileContainer>(request.Uid).Tiles.Values);
					ConquerableTileEvents.TriggerRealmTilesLoaded(RealmTiles);
				}
				else
				{
					LogUtils.LogWarning("Conquerable Tile Service: Request to load realm shrine tiles failed.");
				}
			});
		}

		/// <summary>
		/// Loads the alliance owned tiles.
		/// </summary>
		public void LoadAllianceOwnedTiles()
		{
			var request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.CONQ_TILE_LOAD_SHRINES_TILES);
			var root = new JsonNode(JsonNode.Type.OBJECT);
				
			// With no alliance, the body is an empty object sent to the same endpoint the realm
			// load uses.
			if(_kingdom.Alliance != null)
			{
				root.AddField("alliance", _kingdom.Alliance);
			}

			request.Body = root.print();

			Dispatcher.DispatchRequest(request, delegate(bool requestSuccessful)
			{
				if(requestSuccessful)
				{
					AllianceConqueredTiles.Clear();
					AllianceConqueredTiles.AddRange(Models.PopVolatileModel<ShrineTileContainer>(request.Uid).Tiles.Values);
					ConquerableTileEvents.TriggerAllianceTilesLoaded(AllianceConqueredTiles);
				}
				else
				{
					LogUtils.LogWarning("Conquerable Tile Service: Request to load alliance shrine tiles failed.");
				}
			});
		}

		/// <summary>
		/// Conquer the tile specified with the given commander.
		/// </summary>
		/// <param name="pos">Position.</param>
		/// <param name="commanderId">Commander identifier.</param>
		/// <param name="path">Travel path.</param>
		public void SendCommander(MapPoint pos, int commanderId, TravelPath path)
		{
			var request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.CONQ_TILE_SEND_ARMY);
			// This body starts from the dispatcher's default root rather than a fresh object as in
			// the load methods.
			var root = Dispatcher.GetDefaultRequestRoot();

			root.AddField("squad_id", commanderId);

			//Add the path information
			var pathNode = new JsonNode(JsonNode.Type.OBJECT);
			root.AddField("path", pathNode);

			var pointsNode = new JsonNode(JsonNode.Type.ARRAY);
			pathNode.AddField("points", pointsNode);

			// Each path point becomes an {x, y} object, appended in the path's order.
			foreach(var point in path.Points)
			{
				var mapPoint = new JsonNode(JsonNode.Type.OBJECT);
				mapPoint.AddField("x", point.X);
				mapPoint.AddField("y", point.Y);
				pointsNode.Add(mapPoint);
			}

			request.Body = root.print();

			Dispatcher.DispatchRequest(request, delegate(bool requestSuccessful)
			{
				// A success needs no local update here.
				if(!requestSuccessful)
				{
					LogUtils.LogWarning("Conquerable Tile Service: Request to conquer tile with commander {0} failed.", commanderId);
				}
			});
		}

		/// <summary>
		/// Recalls the specified commander.
		/// </summary>
		/// <param name="commanderId">Commander identifier.</param>
		public void RecallCommander(int commanderId)
		{
			var request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.CONQ_TILE_RECALL);
			var root = Dispatcher.GetDefaultRequestRoot();
			root.AddField("squad_id", commanderId);
			request.Body = root.print();
			Dispatcher.DispatchRequest(request, delegate(bool requestSuccessful)
			{
				if(!requestSuccessful)
				{
					LogUtils.LogWarning("Conquerable Tile Service: Request to recall commander {0} failed.", commanderId);
				}
			});
		}
	}
}
