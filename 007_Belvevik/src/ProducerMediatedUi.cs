/*
 * Connects a producer district to its menu once the menu object loads: MenuLoaded configures the
 * ProducerDistrictMenu, creates and registers a ProducerDistrictMediator, and copies the inspector
 * textures and icon data across. Clicking the district collects only when something has been
 * produced, and resource gains and harvest effects are forwarded to the menu.
 */
using System.Collections.Generic;
using Belvevik.Kotr.View.Settlement.Mediators;
using Belvevik.Kotr.View.Settlement.UI.API;
using UnityEngine;

public class ProducerMediatedUi : DistrictMediatedUi, IProducerMediatedUi {
    IProducerDistrictMenu _producerMenu;
    
    public string _resourceLocalizationString;
    public Color _iconBGColor;
    public string _iconName;
    public List<Texture> _crateList;
    public List<Texture> _bgList;  
    
    protected override string GetMenuId() {
        return "ProducerDistrictMenu";
    }

    public override string GetDistrictPanelId() {
        return "ProducerPanel";
    }

    protected override void MenuLoaded(GameObject menuObject)
    {
        _producerMenu = menuObject.GetComponent<ProducerDistrictMenu>();
        // Setup and handlers come before the mediator is created, so the menu is configured by the
        // time the mediator's events are registered.
        _producerMenu.SetupMenu(_DistrictId, transform.position, _settlementCamera, _uiCamera);
        _producerMenu.SetFullScreenMenuOpenHandler(OnFullScreenMenuShowComplete);
        _producerMenu.SetFullScreenMenuCloseHandler(OnFullScreenMenuHideComplete);        
        _mediator = new ProducerDistrictMediator(name, this);
        _mediator.RegisterEvents();
        UpdateInterval = 1f;
        ((ProducerDistrictMenu) _producerMenu)._crateList = _crateList;
        ((ProducerDistrictMenu) _producerMenu)._bgList = _bgList;
        _producerMenu.SetIconData(_iconBGColor, _iconName, _DistrictId);
    }

    public override IDistrictMenu GetMenu() {
        return _producerMenu;
    }   

    protected override void HandleMenuClick()
    {
        // Collect runs only for a producer district with a total produced of at least 1; otherwise
        // the click does nothing.
        if(DistrictService.IsProducer(_DistrictId) && ProducerService.GetProducer(_DistrictId).GetTotalProduced() >= 1)
        {
            _producerMenu.Collect();
        }       
    }

    public void ShowHarvestCubes(int numCubes)
    {
        
    }

    public void ShowResourceGain(int resource)
    {
        _producerMenu.ShowResourceGain(_resourceLocalizationString, resource);
    }

    public void ShowHarvestEffect()
    {
        _producerMenu.ShowHarvestEffect();    
    }
}
