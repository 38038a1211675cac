/*
 * Fills in the civic district's parts of the shared district behaviour: the menu and panel ids,
 * menu wiring and the worker button action. When the menu loads, it is set up with the district
 * id, position and cameras, and only then is a CivicDistrictMediator created and registered. The
 * worker button opens the market trade screen unless it is already showing. When the recruit popup
 * is dismissed with the overlay active, the HAMLET option's position is recomputed from its
 * upgrade config.
 */
using Belvevik.Kotr.Services.ClientConfig;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.View.Settlement.Mediators;
using Belvevik.Kotr.View.Settlement.UI.API;
using Belvevik.Shared.Utility;
using UnityEngine;

/// <summary>
/// CivicMediatedUi is the unity script for dealing with the civic district. It extends DistrictMediatedUi which deals
/// with the generic behaviour of a district, and holds the specific details for the civic buildings
/// </summary>
public class CivicMediatedUi : DistrictMediatedUi
{
    #region Variables

    private ICivicDistrictMenu _civicMenu;

    #endregion

    #region Hooks

    protected override string GetMenuId()
    {
        return "CivicDistrictMenu";
    }

    public override string GetDistrictPanelId()
    {
        return "CivicPanel";
    }

    protected override void MenuLoaded(GameObject menuObject)
    {
        // The menu object must carry a CivicDistrictMenu; the cast below depends on this concrete
        // type.
        _civicMenu = menuObject.GetComponent<CivicDistrictMenu>();
        _civicMenu.SetupMenu(_DistrictId, transform.position, _settlementCamera, _uiCamera);
        _civicMenu.SetFullScreenMenuOpenHandler(OnFullScreenMenuShowComplete);
        _civicMenu.SetFullScreenMenuCloseHandler(OnFullScreenMenuHideComplete);
        
        _mediator = new CivicDistrictMediator(name, this);
        _mediator.RegisterEvents();
        UpdateInterval = 1;

        ((CivicDistrictMenu) _civicMenu).SetWorkerButtonHandler(HandleMenuClick);
    }

    public override IDistrictMenu GetMenu()
    {
        return _civicMenu;
    }


    protected override void HandleMenuClick()
    {
        // Stops a second market screen from being created while one is showing.
        if (!_stateManager.IsShowing("MarketTradeScreen"))
        {
            GameObject newGameObject = _stateManager.InstantiateUI("MarketTradeScreen", 0);
            _stateManager.ShowUI(newGameObject);
        }
    }

    #endregion

    #region Events

    private void OnRecruitPopupDismissed()
    {
        if (_overlayActive)
        {
            // Unchecked cast: the mediator created in MenuLoaded must derive from
            // DistrictMediator.
            DistrictMediator mediator = (DistrictMediator) _mediator;
            var options = mediator.GetBuildingInfo();

            foreach (var option in options)
            {
                if (option.ID == "HAMLET")
                {
                    UpgradeConfig upgradeConfig = null;

                    // The icon position comes from the config of the option's root level upgrade.
                    upgradeConfig = UiModel.ClientConfig.Upgrades[DistrictService.GetRootLevelId(option.ID)];

                    Utilities.Assert(upgradeConfig != null);

                    // This formula turns the icon position into a view position. With a half width
                    // of 500 and IconPositionX 120, posX is 380 and x becomes -380; with a half
                    // height of 300 and IconPositionY 100, y becomes 200. z is fixed at 300.
                    float posX = halfSettlementWidth - upgradeConfig.IconPositionX;
                    float posY = halfSettlementHeight - upgradeConfig.IconPositionY;

                    option.position = new Vector3(-posX, posY, 300f);
                }
            }
        }
    }

    #endregion
}
