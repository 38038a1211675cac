/*
 * Gives the base district UI the keep's menu id and panel id. Once the menu object has loaded, it
 * connects that menu to the district id, position, cameras and full-screen handlers, and registers
 * a military mediator. The recruit button opens the military screen through the state manager. A
 * flag blocks further opens until a one-second coroutine clears it.
 */
using System.Collections;
using Belvevik.Kotr.View.Settlement.Mediators;
using Belvevik.Kotr.View.Settlement.UI.API;
using UnityEngine;

public class KeepMediatedUi : DistrictMediatedUi
{
    private KeepDistrictMenu _militaryMenu;
    private bool _screenBlocker;

    protected override string GetMenuId()
    {
        return "KeepDistrictMenu";
    }

    public override string GetDistrictPanelId()
    {
        return "KeepPanel";
    }

    protected override void HandleMenuClick()
    {
        if (_stateManager.IsShowing("MilitaryScreen") == false && _screenBlocker == false)
        {
            // Set before instantiating, so clicks within the next second are refused even if the
            // screen is no longer showing.
            _screenBlocker = true;
            var ungInstance = _stateManager.InstantiateUI("MilitaryScreen");
            _stateManager.ShowUI(ungInstance);
   
            StartCoroutine(ScreenBlockTimeOut());
        }
    }

    private IEnumerator ScreenBlockTimeOut()
    {
        yield return new WaitForSeconds(1.0f);
        _screenBlocker = false;
    }

    protected override void MenuLoaded(GameObject menuObject)
    {
        _militaryMenu = menuObject.GetComponent<KeepDistrictMenu>();

        _militaryMenu.SetupMenu(_DistrictId, transform.position, _settlementCamera, _uiCamera);
        _militaryMenu.SetFullScreenMenuOpenHandler(OnFullScreenMenuShowComplete);
        _militaryMenu.SetFullScreenMenuCloseHandler(OnFullScreenMenuHideComplete);
        
        // The mediator is created only after the menu component exists.
        _mediator = new MilitaryDistrictMediator(name, this);
        _mediator.RegisterEvents();
        UpdateInterval = 1f;

        // The recruit button reuses HandleMenuClick, so it gets the same showing check and
        // one-second block.
        _militaryMenu.SetRecruitButtonHandler(HandleMenuClick);
    }

    public override IDistrictMenu GetMenu()
    {
        return _militaryMenu;
    }
}
