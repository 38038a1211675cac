/*
 * Holds the two shrine lists that ShrineWindow shows and updates them from ConquerableTileService.
 * ForceDataUpdates asks the service to load realm and alliance-owned tiles. The results arrive
 * through ConquerableTileEvents, whose handlers replace the matching list and tell the window to
 * redraw. RegisterEvents must run before data is requested, and OnDestroy removes the same
 * handlers from the static events.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.Events.Server;
using System.Collections.Generic;

//-----------------------------------------------------------------------------
// ShrineWindowMediator
public class ShrineWindowMediator : BaseMediator
{
    //-------------------------------------------------------------------------
    protected ShrineWindow _ui;

    /// <summary>
    /// The getters return these lists by reference and the handlers refill them in place, so a
    /// caller holding a list sees later loads.
    /// </summary>
    private List<Tile> _heldShrines = new List<Tile>();
    private List<Tile> _realmShrines = new List<Tile>();

    //-------------------------------------------------------------------------
    public ShrineWindowMediator(ShrineWindow ui)
    {
        _ui = ui;
    }

    public override void RegisterEvents()
    {
        base.RegisterEvents();

        ConquerableTileEvents.OnRealmTilesLoaded += HandleOnRealmTilesLoaded;
        ConquerableTileEvents.OnAllianceTilesLoaded += HandleOnAllianceTilesLoaded;
    }

    public override void OnDestroy()
    {
        ConquerableTileEvents.OnRealmTilesLoaded -= HandleOnRealmTilesLoaded;
        ConquerableTileEvents.OnAllianceTilesLoaded -= HandleOnAllianceTilesLoaded;
    }

    private void RequestRealmShrines()
    {
        ConquerableTileService.LoadRealmTiles();
    }


    /// <summary>
    /// Replaces the contents rather than the list object, so references from GetRealmShrines stay
    /// valid.
    /// </summary>
    private void HandleOnRealmTilesLoaded(List<Tile> realmTiles)
    {
        _realmShrines.Clear();
        _realmShrines.AddRange(realmTiles);
        _ui.NotifyRealmShrinesUpdated();
    }

    private void HandleOnAllianceTilesLoaded(List<Tile> allianceTiles)
    {
        _heldShrines.Clear();
        _heldShrines.AddRange(allianceTiles);
        _ui.NotifyHeldShrinesUpdated();
    }
    
    private void RequestHeldShrines()
    {
        ConquerableTileService.LoadAllianceOwnedTiles();
    }

    public List<Tile> GetHeldShrines()
    {
        return _heldShrines;
    }

    public List<Tile> GetRealmShrines()
    {
        return _realmShrines;
    }

    /// <summary>
    /// Only starts the loads; the lists change later, when the events fire.
    /// </summary>
    public void ForceDataUpdates()
    {
        RequestRealmShrines();
        RequestHeldShrines();
    }
} // ShrineWindowMediator
//-----------------------------------------------------------------------------
