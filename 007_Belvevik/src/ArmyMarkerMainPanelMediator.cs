/*
 * Fetches and caches a commander's map data for ArmyMarkerMainPanel and carries out its server
 * actions. RequestCommanderInfo clears Data first. On a successful callback it stores the item,
 * decides whether the commander belongs to the local user, and hands both to the panel. Errors are
 * ignored, so Data stays null and the panel is never called back.
 */
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Services;
using Belvevik.Server.Api;
using Belvevik.Shared.UI.API;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model.WorldMap;

public class ArmyMarkerMainPanelMediator : BaseMediator
{
	private ArmyMarkerMainPanel _ui;

    public CommanderMapData Data { get; protected set; }

    public ArmyMarkerMainPanelMediator(ArmyMarkerMainPanel ui)
	{
		_ui = ui;
		Data = null;
	}

	public override void RegisterEvents()
	{
		base.RegisterEvents();
	}

	public void RecallCommander(int commanderId)
	{
		CommanderService.RecallCommander(commanderId);
	}

	public bool IsPlayerFromOtherRealm(KingdomInfo info)
	{
        // A kingdom counts as from another realm when the region id of its tile's region differs
        // from our own region id.
        return GetPlayerRealmId(info) != WorldMapService.GetOurRegionId();
	}

    public int GetPlayerRealmId(KingdomInfo info)
    {
        MapPoint playerRegion = MapUtils.TileToRegion(info.Position);
        return WorldMapService.GetRegionId(playerRegion);
    }

    public void RequestCommanderInfo(string originUserId, int originCommanderId)
    {
        Data = null;
        CommanderService.GetCommanderInfo(originUserId, originCommanderId, new CallbackContainer<CommanderMapData>(
                (CommanderMapData item) =>
                {
                    Data = item;
                    // Ownership is decided by comparing the local settlement's user id with the
                    // requested user id.
                    bool isForPlayer = SettlementService.GetUserId().Equals(originUserId);
                    _ui.OnCommanderInfoReceived(item, isForPlayer);
                }
                , delegate (GSError error) { }));
    }
}
