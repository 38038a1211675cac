using System.Collections.Generic;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.WorldMap;
using UnityEngine;

/// <summary>
/// The realm's tower on the world map: the king's tower tile (_bigTowerTile) and its gatehouse
/// tiles (Tiles) with their occupiers, as the tile manager hands them in while building the map.
/// The world map manager moves this object onto the tower. Gatehouses are kept ordered by map row,
/// then column, so each one keeps its place around the tower.
/// </summary>
public class RealmTowerClick : MonoBehaviour
{
	public Tile _bigTowerTile;

	private readonly List<Tile> _tiles = new List<Tile>();
	private readonly Dictionary<MapPoint, string> _occupierUserIds = new Dictionary<MapPoint, string>();
	private readonly Dictionary<MapPoint, KingdomInfo> _occupiers = new Dictionary<MapPoint, KingdomInfo>();

	public List<Tile> Tiles { get { return _tiles; } }

	public Dictionary<MapPoint, string> OccupierUserIds { get { return _occupierUserIds; } }

	public Dictionary<MapPoint, KingdomInfo> Occupiers { get { return _occupiers; } }

	public void SetTowerTile(Tile tile)
	{
		_bigTowerTile = tile;
	}

	/// <summary>
	/// A newer tile of a gatehouse already known replaces the old one.
	/// </summary>
	public void AddWallTile(Tile tile)
	{
		int index = Tiles.FindIndex(t => t.Point.Equals(tile.Point));
		if (index >= 0)
		{
			Tiles[index] = tile;
		}
		else
		{
			Tiles.Add(tile);
			Tiles.Sort((a, b) => a.Y != b.Y ? a.Y.CompareTo(b.Y) : a.X.CompareTo(b.X));
		}
		OccupierUserIds[tile.Point] = tile.ConquerableTileData.UserId;
	}

	/// <summary>
	/// info is null for a gatehouse nobody holds.
	/// </summary>
	public void AddKingdomInfo(Tile tile, KingdomInfo info)
	{
		OccupierUserIds[tile.Point] = tile.ConquerableTileData.UserId;
		Occupiers[tile.Point] = info;
	}

	/// <summary>
	/// The tower's gate is open once every gatehouse is held by the player or by a member of the
	/// player's alliance.
	/// </summary>
	public bool CanAttackTower()
	{
		if (Tiles.Count == 0)
		{
			return false;
		}

		string ourUserId = GetOurUserId();
		AllianceInfo ownAlliance = DigitKingdomTile.ownAlliance;
		foreach (Tile tile in Tiles)
		{
			string userId = tile.ConquerableTileData.UserId;
			bool ours = !string.IsNullOrEmpty(userId) && (userId == ourUserId || (ownAlliance != null && ownAlliance.Members.Contains(userId)));
			if (!ours)
			{
				return false;
			}
		}
		return true;
	}

	public bool IsCurrentPlayerKing()
	{
		if (_bigTowerTile == null)
		{
			return false;
		}
		string kingId = _bigTowerTile.ConquerableTileData.UserId;
		return !string.IsNullOrEmpty(kingId) && kingId == GetOurUserId();
	}

	private string GetOurUserId()
	{
		return KotrContext.Instance.ServerContext.Api.Models.FetchModel<Kingdom>().UserId;
	}
}
