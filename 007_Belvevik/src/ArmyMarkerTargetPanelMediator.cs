/*
 * Fetches the target player's kingdom info for ArmyMarkerTargetPanel. When the kingdom belongs to
 * an alliance, it chains a second request for that alliance before calling the panel back once
 * with both. Without an alliance, the panel gets null instead.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.View.Mediators;

public class ArmyMarkerTargetPanelMediator : BaseMediator
{
	private ArmyMarkerTargetPanel _ui;

	public ArmyMarkerTargetPanelMediator(ArmyMarkerTargetPanel ui)
	{
		_ui = ui;
	}

	public void RequestTargetPlayerInfo(bool isForPlayer)
	{
		KingdomInfoService.Request(_ui.TargetUserId, delegate(string userId, Belvevik.Kotr.Model.KingdomInfo kingdomInfo)
			{
				// An empty or null alliance id skips the second request.
				if (!string.IsNullOrEmpty(kingdomInfo.Alliance))
				{
					((Belvevik.Kotr.Service.InfoService<Belvevik.Kotr.Model.Info.AllianceInfo>)AllianceInfoService).Request(kingdomInfo.Alliance, delegate (string allianceId, Belvevik.Kotr.Model.Info.AllianceInfo allianceInfo)
						{
							_ui.OnTargetInfoReceived(userId, kingdomInfo, allianceInfo, isForPlayer);
						}, false);
				}
				else
				{
					_ui.OnTargetInfoReceived(userId, kingdomInfo, null, isForPlayer);
				}
			}, false);
	}
}
