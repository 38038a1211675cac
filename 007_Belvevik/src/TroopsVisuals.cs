/*
 * Builds a troop card at runtime: a bust image and name in its own column, and below them an
 * overlay column of cost panels, a commander level requirement, equipment, stats, and the stats
 * and info buttons. Awake creates each widget and registers it with one of the two
 * DigitWidgetContainers. Afterwards, ShowEquipmentAndCosts, ExpandStats and CollapseStats only
 * switch overlay widgets on or off, and the Set methods fill them. Stats clicks toggle the stats
 * panel and notify the subscriber. Info clicks open a popup for the spec and availability from the
 * last SetData, and equipment clicks are passed on.
 */
using UnityEngine;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility;
using Belvevik.StateManager.Client;
using System.Collections.Generic;

[RequireComponent(typeof(DigitWidgetContainer))]
public class TroopsVisuals : MonoBehaviour
{
    [SerializeField]
    private Shader _grayScale;

    [SerializeField]
    private Shader _normal;
    
    /// <summary>
    /// Passes the card itself, so one handler shared by several cards can tell which card was
    /// clicked.
    /// </summary>
    public delegate void OnStatsButtonClick(TroopsVisuals visuals);

    private UITexture _troopImage;
    private UILabel _unitName;
    private ResourcesWidget _costsPanel;
    private ResourcesWidget _costsPanelNoTitle;
    private RequiresCommanderLevelWidget _requiresCommanderLevel;
    private EquipmentStatusPanel _equipmentPanel;
    private StatsInfo _statsInfoPanel;
    private StatsButtonsAndInfoButton _statsAndInfoButtons;
    private UIAtlas _troopsAtlas;
    private Belvevik.StateManager.API.IUIStateManager _stateManager;
    private UnitSpec _unitSpec;
    private bool _unlocked;

    private DigitWidgetContainer _ownColumn;
    private DigitWidgetContainer _overlayColumn;
   
    private OnStatsButtonClick _onStatsButtonClick;
    private UIEventListener.VoidDelegate _onManageEquipmentClick;

    /// <summary>
    /// Loads the atlas again and sets it as the replacement of the atlas already held, so widgets
    /// referring to that atlas draw from the newly loaded one.
    /// </summary>
    private void OnBundleChange(Object obj)
    {
        _troopsAtlas.replacement = (Belvevik.Kotr.Services.ClientSingleton.Instance.AssetBundleManager.LoadAsset("ngui_atlases/commander_troop_image_atlas",typeof(UIAtlas)) as GameObject).GetComponent<UIAtlas>();
    }

    private void Awake()
    {
        _stateManager = Belvevik.Kotr.Services.ClientSingleton.Instance.UIStateManager;

        
        // Widgets collected here are handed to the two columns at the end of Awake, in the order
        // they were added.
        List<GameObject> ownChildren = new List<GameObject>();
        List<GameObject> overlayChildren = new List<GameObject>();

        _ownColumn = GetComponent<DigitWidgetContainer>();

        // The asset is loaded as a GameObject and the atlas is its UIAtlas component. The card
        // needs the atlas before SetData runs.
        _troopsAtlas = (Belvevik.Kotr.Services.ClientSingleton.Instance.AssetBundleManager.LoadAsset("ngui_atlases/commander_troop_image_atlas",typeof(UIAtlas)) as GameObject).GetComponent<UIAtlas>();
        Belvevik.Kotr.Services.ClientSingleton.Instance.AssetBundleManager.SubscribeToBundleChange("ngui_atlases");

        GameObject troopImageObj = new GameObject();
        troopImageObj.name = "TroopImage";
        troopImageObj.transform.localPosition = new Vector3(0f,0f, -1f);
        troopImageObj.transform.parent = transform;

        _troopImage = troopImageObj.AddComponent<UITexture>();
        ownChildren.Add(troopImageObj);

        GameObject nameObj = Utilities.InstantiatePrefab("CommanderNamePrefab");
        nameObj.transform.localPosition = new Vector3(0f, 0f, -3f);
        _unitName = nameObj.GetComponentInChildren<UILabel>();
        ownChildren.Add(nameObj);

        _costsPanel = Utilities.InstantiatePrefab("ResourcesWidget").GetComponent<ResourcesWidget>();
        _costsPanel.SetFlags(true,true,false,true,true);
		_costsPanel.EnableBackground(true);
        overlayChildren.Add(_costsPanel.gameObject);


        _costsPanelNoTitle = Utilities.InstantiatePrefab("ResourcesWidgetNoTitle").GetComponent<ResourcesWidget>();
        _costsPanelNoTitle.SetFlags(true,true,false,true,true);
		_costsPanelNoTitle.EnableBackground(true);
        // The untitled costs, the level requirement and the stats panel start hidden.
        // ShowEquipmentAndCosts and ExpandStats turn them on.
        _costsPanelNoTitle.gameObject.SetActive(false);
        overlayChildren.Add(_costsPanelNoTitle.gameObject);

        _requiresCommanderLevel = Utilities.InstantiatePrefab("RequiresCommanderLevelWidget").GetComponent<RequiresCommanderLevelWidget>();
        _requiresCommanderLevel.gameObject.SetActive(false);
        overlayChildren.Add(_requiresCommanderLevel.gameObject);

        _equipmentPanel = Utilities.InstantiatePrefab("EquipmentStatusPanel").GetComponent<EquipmentStatusPanel>();
        _equipmentPanel.ConfirmCancel = false;
        _equipmentPanel.ManageEquipmentHandler = HandleManageEquipment;
		_equipmentPanel.ActivateBackground();
        overlayChildren.Add(_equipmentPanel.gameObject);

        _statsInfoPanel = Utilities.InstantiatePrefab("StatsInfo").GetComponent<StatsInfo>();
        _statsInfoPanel.gameObject.SetActive(false);
        _statsInfoPanel.ShowSize = true;
        overlayChildren.Add(_statsInfoPanel.gameObject);
        
        _statsAndInfoButtons = Utilities.InstantiatePrefab("StatsButtonAndInfoButton").GetComponent<StatsButtonsAndInfoButton>();
        _statsAndInfoButtons.StatsButtonDelegate += StatsButtonClick;
        _statsAndInfoButtons.InfoButtonDelegate += InfoButtonClick;
        _statsAndInfoButtons.SetExpanded(false);
        overlayChildren.Add(_statsAndInfoButtons.gameObject);
        
        _overlayColumn = Utilities.InstantiatePrefab("DigitWidgetColumn").GetComponent<DigitWidgetContainer>();
        _overlayColumn.gameObject.name = "OverlayColumn";
        _overlayColumn.transform.parent = transform;
        _overlayColumn.transform.localScale = Vector3.one;
        // The overlay column is nested under this card's own column and placed at y -320, which
        // matches the 320-unit height SetData gives the troop image.
        _overlayColumn.ParentContainer = _ownColumn;
        _overlayColumn.gameObject.transform.localPosition = new Vector3(0f,-320f, -3f);
        _overlayColumn.ReverseChildOrder = true;
        _overlayColumn.AddWidgetsInOrder(overlayChildren, true);
        

        _ownColumn.AddWidgetsInOrder(ownChildren, false);
    }

    public void OverrideOverlayPosition(int x, int y)
    {
        _overlayColumn.gameObject.transform.localPosition = new Vector3(x,y, -3f);
    }

    private void InfoButtonClick(GameObject go)
	{
		
		ControllerData controller = new ControllerData();
		controller.TypeOfUI = UITypes.POPUP;
		controller.Animated = true;
		
		// The popup gets the spec and availability stored by the last SetData call. Before any
		// SetData with a nonzero id, these are null and false.
		GameObject popGO = _stateManager.InstantiateUI("PopupWindow",controller,"TroopInfoPopup",_unitSpec,_unlocked);
		_stateManager.ShowUI(popGO);
	}

    private void StatsButtonClick(GameObject go)
    {
        // ExpandStats toggles, so a second click on the stats button hides the panel again. The
        // subscriber is called either way.
        ExpandStats();
        if (_onStatsButtonClick != null)
        {
            _onStatsButtonClick(this);
        }
    }

    private void HandleManageEquipment(GameObject go)
    {
        if(_onManageEquipmentClick != null)
        {
            _onManageEquipmentClick(go);
        }
    }

    public void CollapseStats()
    {
        _statsAndInfoButtons.SetExpanded(false);
        _overlayColumn.SetWidgetActive(_statsInfoPanel.gameObject, false);
    }

    public void ExpandStats()
    {
        // Both lines read activeSelf before the panel is switched, so the buttons' expanded flag
        // matches the panel's new visibility. For example, a hidden panel gives SetExpanded(true)
        // and is then shown.
        _statsAndInfoButtons.SetExpanded(!_statsInfoPanel.gameObject.activeSelf);
        _overlayColumn.SetWidgetActive(_statsInfoPanel.gameObject, !_statsInfoPanel.gameObject.activeSelf);
    }

    public void SubscribeToStatsButtonClick(OnStatsButtonClick callback)
    {
        // Removing before adding keeps each callback registered once.
        _onStatsButtonClick -= callback;
        _onStatsButtonClick += callback;
    }

    public void SubscribeToManageEquipmentClick(UIEventListener.VoidDelegate callback)
    {
        _onManageEquipmentClick -= callback;
        _onManageEquipmentClick += callback;
    }

    public void ShowEquipmentAndCosts(bool showEquipment, bool showCosts, bool showCostsWithTitle = true)
    {
        List<DigitWidgetContainer.GameObjectBoolCombo> list = new List<DigitWidgetContainer.GameObjectBoolCombo>();

        // showCostsWithTitle picks one of the two cost panels, and the level requirement appears
        // only with the untitled one. For example, showCosts true with showCostsWithTitle false
        // shows the untitled panel and the requirement and hides the titled panel. The stats panel
        // and buttons are not in the list, so they keep their state.
        list.Add(new DigitWidgetContainer.GameObjectBoolCombo(_costsPanel.gameObject, showCosts && showCostsWithTitle));
        list.Add(new DigitWidgetContainer.GameObjectBoolCombo(_costsPanelNoTitle.gameObject, showCosts && !showCostsWithTitle));
        list.Add(new DigitWidgetContainer.GameObjectBoolCombo(_requiresCommanderLevel.gameObject, showCosts && !showCostsWithTitle));
        list.Add(new DigitWidgetContainer.GameObjectBoolCombo(_equipmentPanel.gameObject, showEquipment));
        _overlayColumn.SetWidgetsActive(list, true);
    }

    public void SetCostData(ResourceBundle costs, Belvevik.Kotr.Model.Resources resources, bool enabled)
    {
        // Both cost panels receive the same costs, affordability and state, and only the titled
        // one gets a title, so switching between them needs no refill.
        _costsPanel.SetState(enabled);
        _costsPanel.UpdateCanAfford(resources);
        _costsPanel.SetCosts(costs, false);
        _costsPanel.SetTitle(L10NUtils.Localize("settlement_military_units_cost_label"));

        _costsPanelNoTitle.SetState(enabled);
        _costsPanelNoTitle.UpdateCanAfford(resources);
        _costsPanelNoTitle.SetCosts(costs, false);
    }

    public void SetEquipmentData(int weaponLevel, int armourLevel, int shieldLevel, int bagLevel)
    {
        _equipmentPanel.SetLevels(weaponLevel,armourLevel,shieldLevel,bagLevel);
    }

    public void SetData(int unitId, AttackStats stats, UnitSpec spec,bool available, int requiredLevelToCommand = 0)
    {
        // An id of 0 leaves the card, its spec and its availability untouched.
        if (unitId != 0)
        {
            _unlocked = available;
            _unitSpec = spec;
            _statsInfoPanel.SetAllTroops(stats);

            _unitName.text = L10NUtils.Localize("unit_TRINITY_UNIT_short_" + unitId);
            // Unavailable troops are drawn with the grayscale shader and tinted to 98/255 gray on
            // each channel.
            _troopImage.shader = available ? _normal : _grayScale;
            _troopImage.color = available ? Color.white : new Color(98f/255f, 98f/255f, 98f/255f);
            // The image shows the whole atlas texture cropped by uvRect to the bust sprite. If
            // that sprite is missing, the previous crop stays.
            _troopImage.mainTexture = _troopsAtlas.spriteMaterial.mainTexture;

            string bustImageName = "troop_bust_" + unitId;
            UIAtlas.Sprite bustimage = _troopsAtlas.GetSprite(bustImageName);
            if(bustimage != null){
             	_troopImage.uvRect = bustimage.outer;
            }

            // Position and scale are reset on every call, giving a 190 by 320 image.
            _troopImage.transform.localPosition = new Vector3(95,-160, -2);
            _troopImage.transform.localScale = new Vector3(190,320,1);

            _requiresCommanderLevel.SetRequiredCommanderLevel(requiredLevelToCommand);
        }
    }

    /// <summary>
    /// Updates only the stats panel, leaving the name, image and spec as they are.
    /// </summary>
    public void SetStats(AttackStats stats)
    {
        _statsInfoPanel.SetAllTroops(stats);
    }

}
