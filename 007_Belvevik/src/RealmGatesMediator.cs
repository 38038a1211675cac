/*
 * Works out which gates around the realm on screen lead into open neighbouring regions, and where
 * each gate leads. On every grid load it checks whether the shown realm changed and tells the UI
 * if so. It then builds three flag sets from WorldMapService (open, closing, closing soon) and
 * hands them to the UI. Neighbours are found by stepping one region in each direction, with north
 * as Y minus one. Each of the eight named portals, two per side, maps to a neighbouring region and
 * to a rough tile position inside a region.
 */
using Belvevik.Kotr.Model.WorldMap;
using System.Collections.Generic;
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Lumberjack;

public class RealmGatesMediator : BaseMediator
{
    // region coord is one cell/node region.
    const int _RegionCoordSize = 1;

    // large portal offsets
    const int _XOffset1 = 38;
    /// <summary>
    /// Tile offsets along the region's X axis for north and south gates: gate 1 sits at 38, gate 2
    /// at 112.
    /// </summary>
    const int _XOffset2 = 112;

    // small portal offsets
    const int _YOffset1 = 38;
    /// <summary>
    /// The same two offsets along the Y axis, used for east and west gates.
    /// </summary>
    const int _YOffset2 = 112;

    private RealmGateManager _ui;

    /// <summary>
    /// Realm point last reported to the UI; null until the first grid load.
    /// </summary>
    MapPoint _currentRegion;

    public RealmGatesMediator(RealmGateManager ui)
	{
        _ui = ui;
        RegisterEvents();
	}

    public override void RegisterEvents()
    {
        base.RegisterEvents();
        MapEvents.OnGridLoaded += HandleGetGridResponse;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        MapEvents.OnGridLoaded -= HandleGetGridResponse;
    }

    private List<MapPoint> GetOpenRegions()
    {
        return WorldMapService.GetOpenRegions();
    }

	private List<MapPoint> GetClosingRegions()
	{
		return WorldMapService.GetClosingRegions();
	}

    /// <summary>
    /// Result is region times region size plus an offset, in tiles. With a region size of 150,
    /// GateN2 in region (2,3) gives (2*150+112, 3*150+140) = (412, 590).
    /// </summary>
    public MapPoint GetRoughTileLedToFrom(RealmGateManager.RealmPortals gate, MapPoint region)
    {
	    int ptOffsetX = 0;
	    int ptOffsetY = 0;

	    // Tiles kept inside the region edge. A north gate lands near the south edge (size minus
	    // 10), a south gate near the north edge, an east gate near the west edge and a west gate
	    // near the east edge.
	    int shiftOutsideBorderFlag = 10;
	    //Keep in mind TILES, not pixels for this problem.
	    int roughRegionSize = MapUtils.GetRegionSize();
        if (gate == RealmGateManager.RealmPortals.GateN1 || gate == RealmGateManager.RealmPortals.GateN2)
        {
            ptOffsetX = gate == RealmGateManager.RealmPortals.GateN1 ? _XOffset1 : _XOffset2;
	        ptOffsetY = roughRegionSize - shiftOutsideBorderFlag;
        }
        else if (gate == RealmGateManager.RealmPortals.GateS1 || gate == RealmGateManager.RealmPortals.GateS2)
        {
            ptOffsetX = gate == RealmGateManager.RealmPortals.GateS1 ? _XOffset1 : _XOffset2;
	        ptOffsetY = shiftOutsideBorderFlag;
        }
        else if (gate == RealmGateManager.RealmPortals.GateE1 || gate == RealmGateManager.RealmPortals.GateE2)
        {
	        ptOffsetX = shiftOutsideBorderFlag;
	        ptOffsetY = gate == RealmGateManager.RealmPortals.GateE1 ? _YOffset1 : _YOffset2;
        }
        else if (gate == RealmGateManager.RealmPortals.GateW1 || gate == RealmGateManager.RealmPortals.GateW2)
        {
	        ptOffsetX = roughRegionSize - shiftOutsideBorderFlag;
	        ptOffsetY = gate == RealmGateManager.RealmPortals.GateW1 ? _YOffset1 : _YOffset2;
        }
        else
        {
            // Any other value, such as None, logs a warning and returns null, so callers must
            // handle null.
            Logger.LogUi(LogLevel.WARN,"RealmGatesMediator:GetRoughTileLedToFrom gateproblem");
	        return null;
        }


	    return new MapPoint(
		    region.X * roughRegionSize + ptOffsetX,
		    region.Y * roughRegionSize + ptOffsetY);
    }

    /// <summary>
    /// Neighbours are taken from the realm that is currently loaded, not from the player's home
    /// region.
    /// </summary>
    public MapPoint GetRegionLedToFrom(RealmGateManager.RealmPortals gate)
    {
        MapPoint myRealm = RealmService.GetRealmData().RealmPoint;
        //so the logic here is simple: If the gate is N, return a point from current region that is 1 more North, since North is to the negY axis
        if (gate == RealmGateManager.RealmPortals.GateN1 || gate == RealmGateManager.RealmPortals.GateN2)
        {
            return new MapPoint(myRealm.X, myRealm.Y - 1);
        }
        if (gate == RealmGateManager.RealmPortals.GateS1 || gate == RealmGateManager.RealmPortals.GateS2)
        {
            return new MapPoint(myRealm.X, myRealm.Y + 1);
        }
        if (gate == RealmGateManager.RealmPortals.GateE1 || gate == RealmGateManager.RealmPortals.GateE2)
        {
            return new MapPoint(myRealm.X + 1, myRealm.Y);
        }
        if (gate == RealmGateManager.RealmPortals.GateW1 || gate == RealmGateManager.RealmPortals.GateW2)
        {
            return new MapPoint(myRealm.X - 1, myRealm.Y);
        }
        Logger.LogUi(LogLevel.WARN,"RealmGatesMediator:GetRegionLedToFrom gateproblem");
        return null;
    }

    void RefreshAll()
    {
        MapPoint currentRealm = RealmService.GetRealmData().RealmPoint;
        // The UI gets OnRealmChanged only when the realm differs from the one last reported. The
        // gate flags below are refreshed on every call.
        if ( _currentRegion == null || _currentRegion != currentRealm )
        {
            _currentRegion = RealmService.GetRealmData().RealmPoint;
            MapPoint realmPoint = RealmService.GetRealmData().RealmPoint;
            bool isOurRealm = realmPoint == WorldMapService.GetOurRegion();
            // All three portal arguments are None here; the real gate state follows in
            // RefreshGates.
            _ui.OnRealmChanged(realmPoint, isOurRealm, RealmGateManager.RealmPortals.None, RealmGateManager.RealmPortals.None,RealmGateManager.RealmPortals.None);
        }
        RefreshGates();
    }

    public void RefreshGates()
    {
        const RealmGateManager.RealmPortals None = RealmGateManager.RealmPortals.None;

        List<MapPoint> openRegions = GetOpenRegions();
        List<MapPoint> closingRegions = GetClosingRegions();
		MapPoint realm = RealmService.GetRealmData().RealmPoint;
		RealmGateManager.RealmPortals openState = None;
        RealmGateManager.RealmPortals closingState = None;
        RealmGateManager.RealmPortals closingSoonState = None;
		
		//get the points of the regions adjacent to the rp
        MapPoint northRegion = new MapPoint(realm.X, realm.Y - 1);
        MapPoint southRegion = new MapPoint(realm.X, realm.Y + 1);
        MapPoint eastRegion = new MapPoint(realm.X + 1, realm.Y);
        MapPoint westRegion = new MapPoint(realm.X - 1, realm.Y);

        // check all the cells in the open regions list and close all the correct gates

        bool _northOpen = openRegions.IndexOf(northRegion) != -1;
        bool _northClosing = WorldMapService.IsRealmClosing(northRegion);

        bool _southOpen = openRegions.IndexOf(southRegion) != -1;
        bool _southClosing = WorldMapService.IsRealmClosing(southRegion);

        bool _eastOpen = openRegions.IndexOf(eastRegion) != -1;
        bool _eastClosing = WorldMapService.IsRealmClosing(eastRegion);

        bool _westOpen = openRegions.IndexOf(westRegion) != -1;
        bool _westClosing = WorldMapService.IsRealmClosing(westRegion);

        // Closing and closing-soon bits are set only for open sides, so neither ever appears
        // without the open bit. North and south bits come from RealmHGates, east and west from
        // RealmVGates, and all are OR-ed into the same RealmPortals values.
        if (_northOpen)
        {
            openState |= RealmGateManager.RealmHGates.North;
            if (_northClosing)
            {
                closingState |= RealmGateManager.RealmHGates.North;
            }
            if (WorldMapService.IsRealmClosingSoon(northRegion))
            {
                closingSoonState |= RealmGateManager.RealmHGates.North;
            }
        }
        if (_southOpen)
        {
            openState |= RealmGateManager.RealmHGates.South;
            if (_southClosing)
            {
                closingState |= RealmGateManager.RealmHGates.South;
            }

            if (WorldMapService.IsRealmClosingSoon(southRegion))
            {
                closingSoonState |= RealmGateManager.RealmHGates.South;
            }
        }
        if (_eastOpen)
        {
            openState |= RealmGateManager.RealmVGates.East;
            if (_eastClosing)
            {
                closingState |= RealmGateManager.RealmVGates.East;
            }

            if (WorldMapService.IsRealmClosingSoon(eastRegion))
            {
                closingSoonState |= RealmGateManager.RealmVGates.East;
            }
        }
        if (_westOpen)
        {
            openState |= RealmGateManager.RealmVGates.West;
            if (_westClosing)
            {
                closingState |= RealmGateManager.RealmVGates.West;
            }

            if (WorldMapService.IsRealmClosingSoon(westRegion))
            {
                closingSoonState |= RealmGateManager.RealmVGates.West;
            }
        }

        // All three sets go to the UI together, even when no gate is open and all are None.
        _ui.ShowGatesAsOpen(openState,closingState,closingSoonState);
    }

    private void HandleGetGridResponse()
    {
        RefreshAll();
    }

    public bool IsHomeRegion( MapPoint region )
    {
        // Compares with the player's own region, not with the realm currently loaded.
        return region == WorldMapService.GetOurRegion();
    }
}
