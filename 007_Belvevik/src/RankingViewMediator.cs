/*
 * Base for leaderboard views; it maps realm indices onto open world-map regions. It keeps an Awake
 * flag that is true only between RegisterEvents and RemoveEvents, and subclasses check it before
 * touching their view. Destroying the mediator removes the leaderboard handler.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.View.Mediators;

using System;
using System.Collections.Generic;

using UnityEngine;

public abstract class RankingViewMediator : BaseMediator
{
	public RankingViewMediator()
	{
		Awake = false;
	}

    public override void OnDestroy()
    {
		base.OnDestroy();
		RemoveEvents();
    }

	protected bool Awake { get; set; }

    public override void RegisterEvents()
    {
        base.RegisterEvents();

		LeaderboardsService.AddLeaderboardsReponseHandler(OnLeaderboardsUpdate);

		Awake = true;
    }

    public virtual void RemoveEvents()
    {
		Awake = false;

		LeaderboardsService.RemoveLeaderboardsReponseHandler(OnLeaderboardsUpdate);
    }

    public int GetOurRealmId()
	{
		return WorldMapService.GetOurRegionId();
	}

	public bool IsValidRelamId(int realmId)
	{
		List<MapPoint> openRealms = WorldMapService.GetOpenRegions();
		if (openRealms.Count == 0)
		{
			// With no open realms only 0 is valid; otherwise any index from 0 to Count - 1 is
			// valid, so 4 open realms allow 0 to 3.
			return realmId == 0;
		}

		return realmId >= 0 && realmId <= (openRealms.Count - 1);
	}

	public bool IsRealmClosingSoon(int realmId)
	{
		MapPoint mapPoint = WorldMapService.GetRegionLocation(realmId);
		if (mapPoint == null)
		{
			return false;
		}

		return WorldMapService.IsRealmClosingSoon(mapPoint);
	}

	public void GetRealmIdRanges(out int minRealmId, out int maxRealmId)
	{
		List<MapPoint> openRealms = WorldMapService.GetOpenRegions();

		minRealmId = 0;
		// The max starts at the last open index, or 0 if there are none, then steps down past
		// realms closing soon. With 4 realms where realm 3 is closing soon, the max is 2.
		maxRealmId = Mathf.Max(openRealms.Count - 1, 0);

		while (IsRealmClosingSoon(maxRealmId) && maxRealmId >= 0)
		{
			maxRealmId--;
		}
	}

	protected string RealmIdToServerId(int realmId)
	{
		if (!IsValidRelamId(realmId))
		{
			return String.Empty;
		}

		List<MapPoint>	openRealms	= WorldMapService.GetOpenRegions();
		// Realm 0 passes validation even when no realms are open, so this check keeps the index
		// inside the list.
		if (realmId >= openRealms.Count)
		{
			return String.Empty;
		}

		MapPoint		map			= openRealms[realmId];

		// The server id is the region's coordinates joined by an underscore; for example, X 12 and
		// Y 7 give "12_7".
		return string.Format("{0}_{1}", map.X, map.Y);
	}

	public bool CanAttackLevel(int level)
	{
		return BattleService.IsPvpAgainstTargetAllowed(level);
	}

    public abstract void RefreshData();
	public abstract void RequestLeaderboard(List<LeaderboardType> typeList, int position = 0, int count = 50);
	protected abstract void OnLeaderboardsUpdate(LeaderboardData leaderboard, bool error);
}
