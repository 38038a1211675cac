/*
 * Drives an equipment research screen made of a troop tab bar, a troop stats column, an equipment
 * details column and an equipment grid, all instantiated from prefab holders in Awoken. The
 * mediator is created only on the first switch to the equipment view, and after each switch unit 1
 * is selected at the end of that frame. A tab click loads the unit spec and hands the unit id to
 * the grid, whose selection callback fills both columns. The mediator's queue updates and server
 * responses re-enter through the Update and Notify methods, which funnel into OnEquipmentSelected.
 */
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model;
using Resources = Belvevik.Kotr.Model.Resources;
using Belvevik.Kotr.View.Shared.Mediators;
using Belvevik.Shared.UI;
using Belvevik.Shared.UI.API;
using Belvevik.Shared.Utility.Locale;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EquipmentResearchPanel : MediatedUi, IMediatedWidget
{
    [SerializeField] PrefabInstantiator _troopTabHolder;
    [SerializeField] PrefabInstantiator _troopInfoHolder;
    [SerializeField] PrefabInstantiator _equipInfoHolder;
    [SerializeField] PrefabInstantiator _equipGridHolder;
    static readonly string UNIT_LOC_KEY = "unit_TRINITY_UNIT_short_{0}";
    TroopInfoColumn _troopInfo;
    EquipmentInfoColumn _equipInfo;
    BelvevikScrollTabsWidget _troopTabWidget;
    EquipmentSelectWidget _equipSelectWidget;
    /// <summary>
    /// Set by OnTabClick before the grid is told the unit id, because the grid's selection callback
    /// reads it straight away.
    /// </summary>
    UnitSpec _selectedUnitSpec;
    int _selectedUnitId;

    public UIAtlas EquipmentAtlas
    {
        get
        {
            if (_equipInfo != null)
                return _equipInfo.EquipmentAtlas;

            return null;
        }
        set
        {
            if (_equipInfo != null)
                _equipInfo.EquipmentAtlas = value;

            if (_equipSelectWidget != null)
                _equipSelectWidget.EquipmentAtlas = value;
        }
    }

    public UIAtlas TroopAtlas
    {
        get
        {
            if (_troopInfo != null)
                return _troopInfo.GetAtlas();

            return null;
        }
        set
        {
            if (_troopInfo != null)
                _troopInfo.SetAtlas(value);
        }
    }

    protected override void Awoken()
    {
        base.Awoken();
        // Removing before adding keeps a repeated wake from registering the handler twice;
        // OnDestroy removes it again because the event is static and would otherwise keep calling
        // into a destroyed panel.
        MilitaryScreenEvent.OnViewModeChangedDelegate -= OnScreenViewModeChanged;
        MilitaryScreenEvent.OnViewModeChangedDelegate += OnScreenViewModeChanged;

        _troopInfo = _troopInfoHolder.InstantiatePrefab<TroopInfoColumn>();
        _equipInfo = _equipInfoHolder.InstantiatePrefab<EquipmentInfoColumn>();
        // Both details-column buttons act on whatever the grid has selected at the moment of the
        // click.
        _equipInfo.RegisterPremiumButtonClick(OnSpeedupResearch);
        _equipInfo.RegisterResearchButtonClick(OnStartResearch);

        _troopTabWidget = _troopTabHolder.InstantiatePrefab<BelvevikScrollTabsWidget>();
        _troopTabWidget.StartEndPadding = 20f;
        _troopTabWidget.TabPadding = 5f;
        _troopTabWidget.TabHeight = 30f;
        _troopTabWidget.MinTabWidth = 160;
        _troopTabWidget.MaxTabWidth = 180;
        _troopTabWidget.onTabWidgetClick -= OnTabClick;
        _troopTabWidget.onTabWidgetClick += OnTabClick;
        _troopTabWidget.CenterTabs = true;
        _troopTabWidget.ClipToFitTab = false;
        _troopTabWidget.AutoScrollEnabled = true;

        _equipSelectWidget = _equipGridHolder.InstantiatePrefab<EquipmentSelectWidget>();
        // Research mode makes the grid select its first item on every unit change and schedule the
        // tint of upgradeable buttons.
        _equipSelectWidget.SelectMode = EquipmentSelectWidget.Mode.RESEARCH;
        _equipSelectWidget.onEquipmentSelected -= OnEquipmentSelected;
        _equipSelectWidget.onEquipmentSelected += OnEquipmentSelected;
    }

    /// <summary>
    /// Going through the property setters makes the details column, the troop column and the grid's
    /// row data drop their atlas references too.
    /// </summary>
    public void ClearAtlasRefs()
    {
        EquipmentAtlas = null;
        TroopAtlas = null;
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();

        MilitaryScreenEvent.OnViewModeChangedDelegate -= OnScreenViewModeChanged;
	}

    void OnSpeedupResearch(GameObject go)
    {
        ((EquipmentResearchPanelMediator)_mediator).SpeedupResearch(_equipSelectWidget.SelectedEquipment.Id);
    }

    void OnStartResearch(GameObject go)
    {
        ((EquipmentResearchPanelMediator)_mediator).StartResearchingEquipment(_equipSelectWidget.SelectedEquipment.Id);
    }

    void OnScreenViewModeChanged(MilitaryScreen.View viewMode)
    {
        if (viewMode == MilitaryScreen.View.EQUIPMENT)
        {
            // The mediator is built lazily here, so handlers that cast _mediator must not run
            // before the equipment view is first shown; OnEquipmentSelected checks for this.
            if (_mediator == null)
            {
                _mediator = new EquipmentResearchPanelMediator(this);
                _mediator.RegisterEvents();

                UpdateInterval = 1;
            }

            // Runs on every switch to the equipment view, so returning to it resets the selection
            // to unit 1.
            StartCoroutine(SelectUnitOne());
        }
    }

    IEnumerator SelectUnitOne()
    {
        yield return new WaitForEndOfFrame();

        // Selects the unit whose id is 1 and highlights the first tab, after the frame ends rather
        // than inside the view-change callback.
        OnTabClick(null, "1");
        _troopTabWidget.SelectedIndex = 0;
    }

    public void InitWidgetMediator()
    {
    }

    public void DestroyWidgetMediator()
    {
        RemoveMediator();
    }

    public void UpdatePendingEquipmentResearch(List<QueueItem> research)
    {
        // With nothing selected there is nothing to refresh; otherwise only a queue entry for the
        // selected item changes the details column.
        if (_equipSelectWidget.SelectedEquipment == null)
            return;

        foreach (QueueItem q in research)
        {
            if (q.ItemType != 1) // item type 1: unit equipment
                continue;

            if (q.ItemId == _equipSelectWidget.SelectedEquipment.Id)
            {   
                int freeSlots = ((EquipmentResearchPanelMediator)_mediator).GetFreeSlotsCount();
                int collectSlots = ((EquipmentResearchPanelMediator)_mediator).GetCollectSlotsCount();
                Resources res = ((EquipmentResearchPanelMediator)_mediator).GetKingdomResources();
                // Passes true for unlocked and upgradeable plus the live queue entry; e.g. with
                // item 7 selected and a type-1 entry for 7 in the queue, the column redraws with
                // that entry, while entries for other ids are skipped.
                _equipInfo.SetData(_equipSelectWidget.SelectedEquipment, res, true, true, freeSlots, collectSlots, q);
            }
        }
    }

    void OnEquipmentSelected(bool unlocked, bool researching, bool upgradeable, Equipment equipment)
    {
        // The grid can fire before the first switch to the equipment view, when no mediator exists
        // yet.
        if (_mediator == null)
            return;

        Resources res = ((EquipmentResearchPanelMediator)_mediator).GetKingdomResources();
        QueueItem item = ((EquipmentResearchPanelMediator)_mediator).GetQueueItem(equipment.Id);
        int freeSlots = ((EquipmentResearchPanelMediator)_mediator).GetFreeSlotsCount();
        int collectSlots = ((EquipmentResearchPanelMediator)_mediator).GetCollectSlotsCount();
        _equipInfo.SetData(equipment, res, unlocked, upgradeable, freeSlots, collectSlots, item);

        // With an item selected the troop column shows base battle stats plus that item's bonuses;
        // with none, the plain base stats.
        UnitStats stats = (_equipSelectWidget.SelectedEquipment == null) ? _selectedUnitSpec.BattleStats : UnitStats.CreateUnitStatsWithBonuses(_selectedUnitSpec.BattleStats, _equipSelectWidget.SelectedEquipment);
        _troopInfo.SetData(_selectedUnitId, stats, _selectedUnitSpec);
    }

    void OnTabClick(GameObject go, string id)
    {
        // Clears any waiting indicator the details column still shows from an earlier request.
        _equipInfo.ResetNetworkSpinnerState();

        // Tab ids are the unit ids turned to strings in UpdateTroopSelector, so parsing them gives
        // the id back.
        _selectedUnitId = int.Parse(id);
        _selectedUnitSpec = ((EquipmentResearchPanelMediator)_mediator).GetUnitSpecFromId(_selectedUnitId);
        // Setting UnitId rebuilds the grid, which in research mode selects its first item and
        // calls OnEquipmentSelected at once, so the unit spec must already be set above.
        _equipSelectWidget.UnitId = _selectedUnitId;
        _equipSelectWidget.ScrollToStart();

        // Refreshing the troop column here also covers a unit whose grid is empty and so raises no
        // selection event.
        UnitStats stats = (_equipSelectWidget.SelectedEquipment == null) ? _selectedUnitSpec.BattleStats : UnitStats.CreateUnitStatsWithBonuses(_selectedUnitSpec.BattleStats, _equipSelectWidget.SelectedEquipment);
        _troopInfo.SetData(_selectedUnitId, stats, _selectedUnitSpec);
    }

    public void UpdateTroopSelector(List<UnitInfo> units)
    {
        // Only units the mediator reports as having equipment get a tab; the tab data array's
        // elements are filled in place.
        List<UnitInfo> validUnits = ((EquipmentResearchPanelMediator)_mediator).GetUnitsWithEquipment(units);
        BelvevikTabData[] dataArr = new BelvevikTabData[validUnits.Count];

        for(int i=0; i<validUnits.Count; i++)
        {
        	dataArr[i].id = validUnits[i].Id.ToString();
        	dataArr[i].label =  L10NUtils.Localize(string.Format(UNIT_LOC_KEY, validUnits[i].Id));
        }

        _troopTabWidget.Init(dataArr, 890f);
    }

    public void NotifyEquipmentComplete(int equipmentId)
    {
        // Completions for anything other than the selected item are ignored; the selected one is
        // redrawn as unlocked and no longer researching.
        if (_equipSelectWidget.SelectedEquipment != null && _equipSelectWidget.SelectedEquipment.Id == equipmentId)
            OnEquipmentSelected(true, false, false, ((EquipmentResearchPanelMediator)_mediator).GetEquipmentFromId(equipmentId));
    }

	public void NotifyEquipmentResponse()
    {
        // Once the start-research request is answered, the selected item is fetched again from the
        // mediator and redrawn as researching.
        OnEquipmentSelected(true, true, false, ((EquipmentResearchPanelMediator)_mediator).GetEquipmentFromId(_equipSelectWidget.SelectedEquipment.Id));
    }

    public void NotifyEquipmentSpeedupResponse()
    {
        // After a speedup response the selected item is fetched again and redrawn as no longer
        // researching.
        OnEquipmentSelected(true, false, false, ((EquipmentResearchPanelMediator)_mediator).GetEquipmentFromId(_equipSelectWidget.SelectedEquipment.Id));
    }

    public TroopInfoColumn GetTroopInfoColumn()
    {
        return _troopInfo;
    }
}
