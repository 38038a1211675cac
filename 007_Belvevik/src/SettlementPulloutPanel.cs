/*
 * Pullout panel with two tabs, one for a settlement's resource production and one for repairing
 * damaged districts and walls. Awoken wires clicks and creates two repair-cost widgets.
 * InitUIFromCache attaches a SettlementPulloutPanelMediator and resets the repair state, and
 * ReturnUIToCache removes the mediator again. Button clicks are forwarded to the mediator, which
 * pushes data back through UpdateProductionDetails and UpdateDistrictsAndWalls. ShowUI and HideUI
 * play the tween group forward or back and report completion through the caller's callback.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.View.Shared.Mediators;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.StateManager.API;
using System;
using UnityEngine;

public class SettlementPulloutPanel : MediatedUi, IUIManaged
{
    [SerializeField] private TweenGroup _tweenGroup;
    [SerializeField] private UIEventListener _eventListener;
    [SerializeField] private RadioButton _harvestTab;
    [SerializeField] private RadioButton _repairTab;

    [SerializeField] private UILabel _titleText;
    // --- Harvest Area ---
    [SerializeField] private GameObject _harvestArea;
    // Timber
    [SerializeField] private UILabel _timberFillLabel;
    [SerializeField] private UILabel _timberPerHourLabel;
    // Stone
    [SerializeField] private UILabel _stoneFillLabel;
    [SerializeField] private UILabel _stonePerHourLabel;
    // Ore
    [SerializeField] private UILabel _oreFillLabel;
    [SerializeField] private UILabel _orePerHourLabel;
    // Food
    [SerializeField] private UILabel _foodFillLabel;
    [SerializeField] private UILabel _foodPerHourLabel;

    // interface
    [SerializeField] private UIImageButton _collectAllButton;

    // --- Options Area ---
    [SerializeField] private GameObject _repairArea;
    // --- Repair Buildings --
    [SerializeField] private UISprite _foodBuildingsIcon;
    [SerializeField] private GameObject _foodBuildingsFire;
    [SerializeField] private UISprite _oreBuildingsIcon;
    [SerializeField] private GameObject _oreBuildingsFire;
    [SerializeField] private UISprite _stoneBuildingsIcon;
    [SerializeField] private GameObject _stoneBuildingsFire;
    [SerializeField] private UISprite _timberBuildingsIcon;
    [SerializeField] private GameObject _timberBuildingsFire;
    [SerializeField] private UISprite _keepBuildingsIcon;
    [SerializeField] private GameObject _keepBuildingsFire;
    [SerializeField] private UIImageButton _repairBuildingsButton;
    [SerializeField] private UIImageButton _buildingMarketButton;
    // --- Repair Walls ---
    [SerializeField] private UISprite _foodWallsIcon;
    [SerializeField] private GameObject _foodWallsFire;
    [SerializeField] private UISprite _oreWallsIcon;
    [SerializeField] private GameObject _oreWallsFire;
    [SerializeField] private UISprite _stoneWallsIcon;
    [SerializeField] private GameObject _stoneWallsFire;
    [SerializeField] private UISprite _timberWallsIcon;
    [SerializeField] private GameObject _timberWallsFire;
    [SerializeField] private UISprite _keepWallsIcon;
    [SerializeField] private GameObject _keepWallsFire;
    [SerializeField] private UIImageButton _repairWallsButton;
    [SerializeField] private UIImageButton _wallsMarketButton;

    private IUIStateManager _stateManager;
    private ResourcesWidget _repairWallsCost;
    private ResourcesWidget _repairBuildingsCost;
    /// <summary>
    /// Set when a repair is requested and cleared only in InitUIFromCache, so the matching button
    /// stays disabled for the rest of that showing.
    /// </summary>
    private bool _buildingsRepairing;
    private bool _wallsRepairing;

    protected override void Awoken()
    {
        base.Awoken();

        _stateManager = ClientSingleton.Instance.UIStateManager;

        // Removing the handler before adding it keeps one HideWindow handler even if Awoken runs
        // more than once.
        _eventListener.onClick -= HideWindow;
        _eventListener.onClick += HideWindow;

        // Both tabs share one handler that recomputes everything from the tabs' checked states, so
        // it does not matter which of them fired.
        _repairTab.onStateChange += StateChanged;
        _harvestTab.onStateChange += StateChanged;

        UIEventListener.Get(_collectAllButton.gameObject).onClick += CollectAll;
        UIEventListener.Get(_repairBuildingsButton.gameObject).onClick += RepairBuildings;
        UIEventListener.Get(_repairWallsButton.gameObject).onClick += RepairWalls;

        // Sort out the resource widgets..
        _repairBuildingsCost = Utilities.InstantiatePrefab("ResourcesWidget", _repairArea, true).GetComponent<ResourcesWidget>();
        // Both widgets start with fixed placeholder costs, and UpdateDistrictsAndWalls replaces
        // these with real costs on each update.
        _repairBuildingsCost.transform.localPosition = new UnityEngine.Vector3(-255, -180, -1);
        _repairBuildingsCost.SetTitle(string.Empty);
        _repairBuildingsCost.SetCosts(new ResourceBundle(1, 0, 0, 0, 0, 0));
        _repairBuildingsCost.SetState(true);

        _repairWallsCost = Utilities.InstantiatePrefab("ResourcesWidget", _repairArea, true).GetComponent<ResourcesWidget>();
        _repairWallsCost.transform.localPosition = new UnityEngine.Vector3(-275, -375, -1);
        _repairWallsCost.SetTitle(string.Empty);
        _repairWallsCost.SetCosts(new ResourceBundle(0, 0, 1, 1, 0, 0));
        _repairWallsCost.SetState(true);

        _buildingMarketButton.GetComponent<UIEventListener>().onClick -= OnOpenMarketClick;
        _buildingMarketButton.GetComponent<UIEventListener>().onClick += OnOpenMarketClick;

        _wallsMarketButton.GetComponent<UIEventListener>().onClick -= OnOpenMarketClick;
        _wallsMarketButton.GetComponent<UIEventListener>().onClick += OnOpenMarketClick;
    }

    private void OnOpenMarketClick(GameObject go)
    {
        // Both market buttons open the same trade screen, whichever repair they sit under.
        var market = _stateManager.InstantiateUI("MarketTradeScreen", 1);
        _stateManager.ShowUI(market);
    }

    private void HideWindow(GameObject go)
    {
       _stateManager.HideUI(gameObject);
    }

    private void StateChanged(bool state, RadioButton button)
    {
        // Each area follows its own tab's checked state, and the title key is chosen by the
        // harvest tab alone.
        _repairArea.SetActive(_repairTab.isChecked);
        _harvestArea.SetActive(_harvestTab.isChecked);
        _titleText.text = L10NUtils.Localize(_harvestTab.isChecked ? "resources_production" : "settlement_damage");

        // Tab changes can fire before InitUIFromCache has created the mediator, so the refresh is
        // skipped while there is none.
        _mediator?.PeriodicUpdate();
    }

    #region Actions

    private void CollectAll(GameObject go)
    {
        (_mediator as SettlementPulloutPanelMediator).CollectAll();
    }

    private void RepairBuildings(GameObject go)
    {
        (_mediator as SettlementPulloutPanelMediator).RepairBuildings();
        // The button is disabled right away, and the repairing flag keeps later updates from
        // enabling it again.
        _repairBuildingsButton.isEnabled = false;
        _buildingsRepairing = true;
    }

    private void RepairWalls(GameObject go)
    {
        (_mediator as SettlementPulloutPanelMediator).RepairWalls();
        _repairWallsButton.isEnabled = false;
        _wallsRepairing = true;
    }

    #endregion Actions

    #region Ui Updates

    public void UpdateDistrictsAndWalls(
        bool foodDamaged, bool foodWallsDamaged, bool stoneDamaged, bool stoneWallsDamaged,
        bool timberDamaged, bool timberWallsDamaged, bool oreDamaged, bool oreWallsDamaged,
        bool keepDamaged, bool keepWallsDamaged, ResourceBundle districtsCost, ResourceBundle wallsCost,
        Belvevik.Kotr.Model.Resources resources)
    {
        // A damaged district shows at full white with its fire visible; an undamaged one is shown
        // at half opacity with no fire.
        _foodBuildingsIcon.color = foodDamaged ? UnityEngine.Color.white : Utilities.KOTR_WhiteHalfOpacity_Color;
        _foodBuildingsFire.SetActive(foodDamaged);
        _stoneBuildingsIcon.color = stoneDamaged ? UnityEngine.Color.white : Utilities.KOTR_WhiteHalfOpacity_Color;
        _stoneBuildingsFire.SetActive(stoneDamaged);
        _timberBuildingsIcon.color = timberDamaged ? UnityEngine.Color.white : Utilities.KOTR_WhiteHalfOpacity_Color;
        _timberBuildingsFire.SetActive(timberDamaged);
        _oreBuildingsIcon.color = oreDamaged ? UnityEngine.Color.white : Utilities.KOTR_WhiteHalfOpacity_Color;
        _oreBuildingsFire.SetActive(oreDamaged);
        _keepBuildingsIcon.color = keepDamaged ? UnityEngine.Color.white : Utilities.KOTR_WhiteHalfOpacity_Color;
        _keepBuildingsFire.SetActive(keepDamaged);
        _repairBuildingsCost.SetCosts(districtsCost, false);
        // Affordability is worked out from the resources passed in against the costs just set.
        bool isFunded = _repairBuildingsCost.UpdateCanAfford(resources);
        bool hasAnyDamage = (foodDamaged || stoneDamaged || timberDamaged || oreDamaged || keepDamaged);
        // The cost is shown only while at least one district is damaged.
        _repairBuildingsCost.gameObject.SetActive(hasAnyDamage);
        // Enabling needs all three conditions at once: the player can pay, something is damaged,
        // and no repair is already running.
        _repairBuildingsButton.isEnabled = isFunded && hasAnyDamage && !_buildingsRepairing;
        // Exactly one of the repair button and the market button is visible: repair when the cost
        // is affordable, market when it is not.
        _repairBuildingsButton.gameObject.SetActive(isFunded);
        _buildingMarketButton.gameObject.SetActive(!isFunded);

        _foodWallsIcon.color = foodWallsDamaged ? UnityEngine.Color.white : Utilities.KOTR_WhiteHalfOpacity_Color;
        _foodWallsFire.SetActive(foodWallsDamaged);
        _stoneWallsIcon.color = stoneWallsDamaged ? UnityEngine.Color.white : Utilities.KOTR_WhiteHalfOpacity_Color;
        _stoneWallsFire.SetActive(stoneWallsDamaged);
        _timberWallsIcon.color = timberWallsDamaged ? UnityEngine.Color.white : Utilities.KOTR_WhiteHalfOpacity_Color;
        _timberWallsFire.SetActive(timberWallsDamaged);
        _oreWallsIcon.color = oreWallsDamaged ? UnityEngine.Color.white : Utilities.KOTR_WhiteHalfOpacity_Color;
        _oreWallsFire.SetActive(oreWallsDamaged);
        _keepWallsIcon.color = keepWallsDamaged ? UnityEngine.Color.white : Utilities.KOTR_WhiteHalfOpacity_Color;
        _keepWallsFire.SetActive(keepWallsDamaged);

        _repairWallsCost.SetCosts(wallsCost, false);
        isFunded = _repairWallsCost.UpdateCanAfford(resources);
        // Walls follow the same rules as districts, judged on their own cost and damage flags.
        hasAnyDamage = (foodWallsDamaged || stoneWallsDamaged || timberWallsDamaged || oreWallsDamaged || keepWallsDamaged);
        _repairWallsCost.gameObject.SetActive(hasAnyDamage);
        _repairWallsButton.isEnabled = isFunded && hasAnyDamage && !_wallsRepairing;
        _wallsMarketButton.gameObject.SetActive(!_repairWallsButton.isEnabled);

        _repairWallsButton.gameObject.SetActive(isFunded);
        _wallsMarketButton.gameObject.SetActive(!isFunded);
    }

    public void UpdateProductionDetails(
        int timberFill, int timberCapacity, int timberPerHour, bool timberReduced, 
        int stoneFill, int stoneCapacity, int stonePerHour, bool stoneReduced, 
        int oreFill, int oreCapacity, int orePerHour, bool oreReduced, 
        int foodFill, int foodCapacity, int foodPerHour, bool foodReduced)
    {
        // The localised "production_cap" text is given the fill and the capacity as its first and
        // second arguments.
        _timberFillLabel.text = string.Format(L10NUtils.Localize("production_cap"), timberFill, timberCapacity);
        // A reduced rate shows in red, otherwise in grey.
        _timberPerHourLabel.color = timberReduced ? Utilities.KOTR_Red_Color : Utilities.KOTR_Grey_Color;
        _timberPerHourLabel.text = string.Format(L10NUtils.Localize("rate_per_hour"), timberPerHour);

        _stoneFillLabel.text = string.Format(L10NUtils.Localize("production_cap"), stoneFill, stoneCapacity);
        _stonePerHourLabel.color = stoneReduced ? Utilities.KOTR_Red_Color : Utilities.KOTR_Grey_Color;
        _stonePerHourLabel.text = string.Format(L10NUtils.Localize("rate_per_hour"), stonePerHour);

        _oreFillLabel.text = string.Format(L10NUtils.Localize("production_cap"), oreFill, oreCapacity);
        _orePerHourLabel.color = oreReduced ? Utilities.KOTR_Red_Color : Utilities.KOTR_Grey_Color;
        _orePerHourLabel.text = string.Format(L10NUtils.Localize("rate_per_hour"), orePerHour);

        _foodFillLabel.text = string.Format(L10NUtils.Localize("production_cap"), foodFill, foodCapacity);
        _foodPerHourLabel.color = foodReduced ? Utilities.KOTR_Red_Color : Utilities.KOTR_Grey_Color;
        _foodPerHourLabel.text = string.Format(L10NUtils.Localize("rate_per_hour"), foodPerHour);
    }

    #endregion Ui Updates

    #region IUIManaged
    /// <summary>
    /// Runs each time the panel is taken from the cache, so it returns the buttons and the repair
    /// flags to their starting state.
    /// </summary>
    public void InitUIFromCache(params object[] args)
    {
        // market button should be disabled by default, enable it when we know we have resource issues
        _buildingMarketButton.gameObject.SetActive(false);
        // Repair buttons are shown and market buttons hidden until an update finds that a cost
        // cannot be paid.
        _wallsMarketButton.gameObject.SetActive(false);
        _repairBuildingsButton.gameObject.SetActive(true);
        _repairWallsButton.gameObject.SetActive(true);

        // A new mediator is made for each showing and is removed again in ReturnUIToCache.
        _mediator = new SettlementPulloutPanelMediator(this);
        UpdateInterval = 1f;
        _buildingsRepairing = false;
        _wallsRepairing = false;
    }

    public void ShowUI(OnAnimationCompleted callback)
    {
        // The caller's callback is rebuilt as a TweenGroup completion delegate on the same target
        // and method, so the two delegate types need matching signatures.
        _tweenGroup.onFinished = (TweenGroup.AllTweensCompleted)Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        // Playing with true shows the panel; HideUI plays the same group with false.
        _tweenGroup.Play(true);
    }

    public void HideUI(OnAnimationCompleted callback)
    {
        _tweenGroup.onFinished = (TweenGroup.AllTweensCompleted)Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        _tweenGroup.Play(false);
    }

    public void ReturnUIToCache()
    {
        // Pairs with the mediator creation in InitUIFromCache.
        RemoveMediator();
    }

    #endregion IUIManaged
}
