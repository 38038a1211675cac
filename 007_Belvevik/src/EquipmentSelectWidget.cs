/*
 * Shows a unit's equipment as a vertical scrolling grid with one row per level and four slots per
 * row (weapon, armour, shield, bag), and reports the chosen item through onEquipmentSelected.
 * Setting UnitId rebuilds the row data from the mediator, picks an initial selection and pushes
 * the rows to the scroll list; later changes edit _equipmentRowData and push the whole list again.
 * In research mode a click selects one item across the grid, and upgradeable items are tinted in a
 * staggered sequence half a second after a rebuild or a completion. In equipping mode a click
 * swaps the item into _assignedEquipment for its type, while queue updates and completions adjust
 * only researching flags and progress.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Shared.Mediators;
using Belvevik.Kotr.View.Shared.Mil2;
using Belvevik.Shared.UI;
using Belvevik.Shared.UI.API;
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class EquipmentSelectWidget : MediatedUi, IMediatedWidget
{
    /// <summary>
    /// Raised with the selected item's unlocked, researching and upgradeable state as reported by
    /// the mediator.
    /// </summary>
    public delegate void EquipmentSelectedDelegate(bool unlocked, bool researching, bool upgradeable, Equipment equipment);
    public EquipmentSelectedDelegate onEquipmentSelected;

    [SerializeField] UISprite _bg;
    [SerializeField] UIDraggablePanel _dragPanel;
    [SerializeField] PrefabInstantiator _scrollListHolder;
    DigitScrollList _scrollListWidget;
    /// <summary>
    /// Boxed row data, one entry per level, in the form the scroll list takes; each edit reads a
    /// row out, changes it and stores it back at the same index.
    /// </summary>
    List<object> _equipmentRowData = new List<object>();
    /// <summary>
    /// Ids of the items the unit wears; UpdateAssignedEquipment replaces entries in place, so the
    /// list keeps its length.
    /// </summary>
    List<int> _assignedEquipment = new List<int>(4);

    static readonly string EQUIPMENT_BUTTON_ROW_ID = "EquipmentButtonRow";
    /// <summary>
    /// Called by name through Invoke, so renaming OnTintButtons stops the delayed tint from
    /// running.
    /// </summary>
    static readonly string TINT_METHOD = "OnTintButtons";
    public enum Mode
    {
        RESEARCH,
        EQUIPPING,
    }

    int _unitId;
    Equipment _currentEquipment;
    Mode _mode;
    /// <summary>
    /// The id worn in each type's slot, kept in step with _assignedEquipment by the list setter and
    /// UpdateAssignedEquipment.
    /// </summary>
    int _currentlyEquippedWeaponId;
    int _currentlyEquippedArmourId;
    int _currentlyEquippedShieldId;
    int _currentlyEquippedBagId;
	UIAtlas _equipAtlas;

    public Mode SelectMode
    {
        get { return _mode; }
        set { _mode = value; }
    }

    public UIAtlas EquipmentAtlas
    {
        get { return _equipAtlas; }
        set 
        { 
            _equipAtlas = value;
			
            // Before the scroll list exists there are no rows, so only the stored atlas changes.
            if(_scrollListWidget != null)
            {
                // Updates the row objects now held by the scroll list, then rewrites the atlas in
                // every row's data so rows bound later use it as well.
                List<GameObject> visGOs = _scrollListWidget.GetWidgetGameObjects();
				
                foreach(GameObject go in visGOs)
                {
                    if(go != null && go.GetComponent<EquipmentButtonRow>() != null)
                    {
                        go.GetComponent<EquipmentButtonRow>().SetAtlas(value);
                    }
                }
                if(_equipmentRowData != null && _scrollListWidget != null)
                {
                    for(int x=0; x<_equipmentRowData.Count; x++)
                    {
                        EquipmentButtonRowData rowData = (EquipmentButtonRowData)_equipmentRowData[x];
                        rowData.weaponData.equipmentAtlas = value;
                        rowData.armourData.equipmentAtlas = value;
                        rowData.bagData.equipmentAtlas = value;
                        rowData.shieldData.equipmentAtlas = value;
                        _equipmentRowData[x] = rowData;
                    }
                }
            }
        }
    }         

    public Equipment SelectedEquipment
    {
        get { return _currentEquipment; }
    }

    public List<int> AssignedEquipmentList
    {
        get { return _assignedEquipment; }
        set
        {
            // The given list is kept by reference, not copied, so later equipping edits change
            // that same list object.
            _assignedEquipment = value;
            
            // Needs the mediator already set; each id's item type decides which per-type field it
            // fills, a later id of the same type overwrites an earlier one, and types other than
            // the four are ignored.
            foreach (int id in _assignedEquipment)
            {
                Equipment equip = ((EquipmentSelectWidgetMediator)_mediator).GetEquipmentFromId(id);
                if (equip.Type == EquipmentType.WEAPON)
                {
                    _currentlyEquippedWeaponId = id;
                }
                else if (equip.Type == EquipmentType.ARMOUR)
                {
                    _currentlyEquippedArmourId = id;
                }
                else if (equip.Type == EquipmentType.SHIELD)
                {
                    _currentlyEquippedShieldId = id;
                }
                else if (equip.Type == EquipmentType.BAG)
                {
                    _currentlyEquippedBagId = id;
                }
            }
        }
    }

    public bool SelectedEquipmentUnlocked
    {
        get 
        {
            // An empty list counts as unlocked; a single locked id makes the whole set count as
            // locked.
            foreach(int id in _assignedEquipment)
            {
                if(!((EquipmentSelectWidgetMediator)_mediator).IsUnlocked(id))
                {
                    return false;
                }
            }
            return true;
        }
    }

    public int SelectedEquipmentWeight
    {
        get
        {
            // Sum of EquipmentPoints over the assigned ids, 0 for an empty list.
            int total = 0;
            foreach (int id in _assignedEquipment)
            {
                Equipment equip = ((EquipmentSelectWidgetMediator)_mediator).GetEquipmentFromId(id);
                total += equip.EquipmentPoints;
            }
            return total;
        }
    }

    public UnitStats GetAssignedEquipmentStats(int unitId)
    {
        return ((EquipmentSelectWidgetMediator)_mediator).GetUnitStatsWithEquipment(unitId, AssignedEquipmentList);
    }

    public void SetupScrollList()
    {
        int width = _bg.width;
        int height = _bg.height;

        UIPanel panel = _scrollListWidget.GetClippingPanel();
        // NGUI's clip range is centre then size; with a 400 by 600 background the centre is (200,
        // -300), so the clipped area runs right and down from the panel's origin over the
        // background.
        panel.clipRange = new Vector4(width*0.5f, -height*0.5f, width, height);

        BoxCollider collider = _scrollListWidget.GetTouchBoxCollider();
        collider.size = new Vector3(width,height,0);
        // The touch collider gets the same size and centre as the clip area.
        collider.center = new Vector3(width*0.5f, -height*0.5f, -1);

        _scrollListWidget.ScrollDirection = DigitScrollList.Direction.Vertical;
        _scrollListWidget.WidgetName = EQUIPMENT_BUTTON_ROW_ID;
        _scrollListWidget.Init();
        
        List<GameObject> rows = _scrollListWidget.GetWidgetGameObjects();
        foreach (GameObject row in rows)
        {
            EquipmentButtonRow buttonRow = row.GetComponent<EquipmentButtonRow>();
            // Every row's button panels are linked to the drag panel with cascading clipping
            // turned on, so they are clipped along with the scroll area.
            UIPanel[] panels = buttonRow.GetButtonPanels();

            for (int i = 0; i < panels.Length; i++)
            {
                panels[i].cascadeClipping = true;
                panels[i].parentClippingPanel = _dragPanel.panel;
            }
        }
    }
    
    protected override void Awoken()
    {
        base.Awoken();
        // The scroll list is created here and laid out in Start, so SetupScrollList finds it
        // already instantiated.
        _scrollListWidget = _scrollListHolder.InstantiatePrefab<DigitScrollList>();
    }
    
    void Start()
    {
        SetupScrollList();
    }
    
    public void InitWidgetMediator()
    {
        _mediator = new EquipmentSelectWidgetMediator(this);
        _mediator.RegisterEvents();
        UpdateInterval = 1;
    }
    
    public void DestroyWidgetMediator()
    {
        RemoveMediator();
    }

    public int UnitId
    {
        get { return _unitId; }
        set
        {
            UpdateUnitId(value);
        }
    }

    void UpdateUnitId(int newUnitId)
    {
        // Clearing the selection first means UpdateEquipDataForLevel marks nothing selected in
        // research mode, and the pick below decides it.
        _unitId = newUnitId;

        _currentEquipment = null;
        List<Equipment> _weaponsList = ((EquipmentSelectWidgetMediator)_mediator).GetEquipmentForTroop(_unitId, EquipmentType.WEAPON);
        List<Equipment> _armourList = ((EquipmentSelectWidgetMediator)_mediator).GetEquipmentForTroop(_unitId, EquipmentType.ARMOUR);
        List<Equipment> _shieldList = ((EquipmentSelectWidgetMediator)_mediator).GetEquipmentForTroop(_unitId, EquipmentType.SHIELD);
        List<Equipment> _bagList = ((EquipmentSelectWidgetMediator)_mediator).GetEquipmentForTroop(_unitId, EquipmentType.BAG); 
        // Row i holds the i-th item of each type, so the row count is the longest list; e.g. 3
        // weapons, 1 armour, no shields and 2 bags give 3 rows, level 2 showing a weapon and a bag
        // and level 3 a weapon only.
        int rowCount = Mathf.Max(_weaponsList.Count, _armourList.Count, _shieldList.Count, _bagList.Count);

		int totalAvail = _weaponsList.Count + _armourList.Count + _shieldList.Count + _bagList.Count;

        // Stops tint tweens still running on the current rows before their data is replaced.
        CancelTint();

        _equipmentRowData.Clear();
        
        for (int i = 0; i < rowCount; i++)
        {
            EquipmentButtonRowData rowData = new EquipmentButtonRowData();
            rowData.level = i + 1;
            UpdateEquipDataForLevel(rowData.level, ref rowData.weaponData, i < _weaponsList.Count ? _weaponsList[i] : null);
            UpdateEquipDataForLevel(rowData.level, ref rowData.armourData, i < _armourList.Count ? _armourList[i] : null);
            UpdateEquipDataForLevel(rowData.level, ref rowData.shieldData, i < _shieldList.Count ? _shieldList[i] : null);
            UpdateEquipDataForLevel(rowData.level, ref rowData.bagData, i < _bagList.Count ? _bagList[i] : null);
            _equipmentRowData.Add(rowData);
        }

		// With no items nothing is selected and no event fires; in research mode level 1 always
		// has a visible slot here, since every non-empty list puts its first item in row 0.
		if(SelectMode == Mode.RESEARCH && totalAvail > 0)
		{
        	SelectFirstAvailableEquipment();
		}
		else if(SelectMode == Mode.EQUIPPING && totalAvail > 0)
		{
			SelectFirstAvailableEquippedEquipment();
		}

        // The selection event above fires before the new rows reach the scroll list.
        _scrollListWidget.SetDataList(_equipmentRowData);

		if(SelectMode == Mode.RESEARCH)
		{
        	// Tint is scheduled only in research mode, and OnTintButtons checks the mode again
        	// when it runs.
        	ScheduleTint();
		}
    }

    void TintUpgradeableButtons()
    {
        // Each upgradeable button, in row order and within a row weapon, armour, shield, bag,
        // starts a quarter second after the one before; e.g. an upgradeable weapon and shield on
        // level 1 and armour on level 2 get delays 0.25, 0.5 and 0.75.
        float DELAY_PADDING = 0.25f;
        float currentDelay = DELAY_PADDING;

        for(int i=0; i<_equipmentRowData.Count; i++)
        {
            object data = _equipmentRowData[i];
            EquipmentButtonRowData dataStruct = (EquipmentButtonRowData)data;

            if(dataStruct.weaponData.upgradeable)
            {
                dataStruct.weaponData.doTint = true;
                dataStruct.weaponData.tintDelay = currentDelay;
                currentDelay += DELAY_PADDING;
            }

            if(dataStruct.armourData.upgradeable)
            {
                dataStruct.armourData.doTint = true;
                dataStruct.armourData.tintDelay = currentDelay;
                currentDelay += DELAY_PADDING;
            }

            if(dataStruct.shieldData.upgradeable)
            {
                dataStruct.shieldData.doTint = true;
                dataStruct.shieldData.tintDelay = currentDelay;
                currentDelay += DELAY_PADDING;
            }

            if(dataStruct.bagData.upgradeable)
            {
                dataStruct.bagData.doTint = true;
                dataStruct.bagData.tintDelay = currentDelay;
                currentDelay += DELAY_PADDING;
            }

            _equipmentRowData[i] = dataStruct;
        }

    }

    void ResetTintData()
    {
        for(int i=0; i<_equipmentRowData.Count; i++)
        {
            object data = _equipmentRowData[i];
            EquipmentButtonRowData dataStruct = (EquipmentButtonRowData)data;
            dataStruct.ResetTint();
            _equipmentRowData[i] = dataStruct;
        }
    }

    void SelectFirstAvailableEquipment()
    {
        // Looks only at level 1 and picks by slot order weapon, armour, shield, bag; UpdateUnitId
        // calls this only when at least one item exists, so row 0 is present.
        EquipmentButtonRowData rowData0 = (EquipmentButtonRowData)_equipmentRowData[0];
		if(rowData0.weaponData.visible)
		{
			rowData0.weaponData.selected = true;
			_currentEquipment = rowData0.weaponData.equipment;
		}
		else if(rowData0.armourData.visible)
		{
			rowData0.armourData.selected = true;
			_currentEquipment = rowData0.armourData.equipment;
		}
		else if(rowData0.shieldData.visible)
		{
			rowData0.shieldData.selected = true;
			_currentEquipment = rowData0.shieldData.equipment;
		}
		else if(rowData0.bagData.visible)
		{
			rowData0.bagData.selected = true;
			_currentEquipment = rowData0.bagData.equipment;
		}
		
        _equipmentRowData[0] = rowData0;
        NotifyEquipmentSelected();
    }

    /// <summary>
    /// Selects the first equipped item, searching the rows from level 1 and on each row in the
    /// order weapon, armour, shield, bag; if nothing is equipped, no selection is made and no event
    /// is raised.
    /// </summary>
    void SelectFirstAvailableEquippedEquipment()
    {
        for (int i = 0; i < _equipmentRowData.Count; i++)
        {
            EquipmentButtonRowData rowData = (EquipmentButtonRowData)_equipmentRowData[i];
            if (rowData.weaponData.visible && rowData.weaponData.equipped)
            {
                rowData.weaponData.selected = true;
                _currentEquipment = rowData.weaponData.equipment;
            }
            else if (rowData.armourData.visible && rowData.armourData.equipped)
            {
                rowData.armourData.selected = true;
                _currentEquipment = rowData.armourData.equipment;
            }
            else if (rowData.shieldData.visible && rowData.shieldData.equipped)
            {
                rowData.shieldData.selected = true;
                _currentEquipment = rowData.shieldData.equipment;
            }
            else if (rowData.bagData.visible && rowData.bagData.equipped)
            {
                rowData.bagData.selected = true;
                _currentEquipment = rowData.bagData.equipment;
            }
            else
            {
                continue;
            }

            // Only a row that found an equipped item reaches here; it is stored back and the
            // search ends.
            _equipmentRowData[i] = rowData;
            NotifyEquipmentSelected();
            return;
        }
    }

    void UpdateEquipDataForLevel(int level, ref EquipmentButtonData data, Equipment equipment)
    {
        // An empty slot is only made invisible; its other fields keep their defaults.
        data.visible = (equipment != null);

        if (data.visible)
        {
            data.level = level;
            data.upgradeable = IsUpgradeable(equipment);
            data.unlocked = IsUnlocked(equipment.Id);
            data.equipment = equipment;
            data.equipmentAtlas = EquipmentAtlas;
            // Every visible button routes clicks to SelectEquipment through HandleEquipmentClick.
            data.onClick = HandleEquipmentClick;
            data.researching = ((EquipmentSelectWidgetMediator)_mediator).IsEquipmentResearching(equipment.Id);
            data.researchProgress = ((EquipmentSelectWidgetMediator)_mediator).GetEquipmentResearchProgress(equipment.Id);
            // Locked items are highlighted only while equipping.
            data.highlightLocked = (SelectMode == Mode.EQUIPPING);

            if (SelectMode == Mode.RESEARCH)
            {
                // In research mode a button is selected only if it matches the current item, and
                // never shows as equippable or equipped.
                data.selected = (_currentEquipment != null && _currentEquipment.Id == equipment.Id);
                data.isEquippable = false;
                data.equipped = false;
            }
            else if (SelectMode == Mode.EQUIPPING)
            {
                data.isEquippable = true;
                // In equipping mode a button is marked equipped when its id appears in the
                // assigned list.
                for (int i = 0; i < _assignedEquipment.Count; i++)
                {
                    if (equipment.Id == _assignedEquipment[i])
                        data.equipped = true;
                }
            }
        }
    }

    public void UpdateUnlockedEquipment()
    {
        // Rebuilds for the current unit, skipping the rebuild while _unitId still holds its
        // default of 0.
        if (_unitId != 0)
            UpdateUnitId(_unitId);
    }

    public void ScrollToStart()
    {
    }

    public void NotifyEquipmentComplete(int equipmentId)
    {
        // Clears the researching flag and progress on the slot holding the finished item, checking
        // each row's slots in weapon, armour, shield, bag order, then pushes the list and
        // schedules the tint again.
        for (int i = 0; i < _equipmentRowData.Count; i++)
        {
            object data = _equipmentRowData[i];
            EquipmentButtonRowData dataStruct = (EquipmentButtonRowData)data;

            if (dataStruct.weaponData.equipment != null && dataStruct.weaponData.equipment.Id == equipmentId)
            {
                dataStruct.weaponData.researching = false;
                dataStruct.weaponData.researchProgress = 0f;
            }
            else if (dataStruct.armourData.equipment != null && dataStruct.armourData.equipment.Id == equipmentId)
            {
                dataStruct.armourData.researching = false;
                dataStruct.armourData.researchProgress = 0f;
            }
            else if (dataStruct.shieldData.equipment != null && dataStruct.shieldData.equipment.Id == equipmentId)
            {
                dataStruct.shieldData.researching = false;
                dataStruct.shieldData.researchProgress = 0f;
            }
            else if (dataStruct.bagData.equipment != null && dataStruct.bagData.equipment.Id == equipmentId)
            {
                dataStruct.bagData.researching = false;
                dataStruct.bagData.researchProgress = 0f;
            }
            _equipmentRowData[i] = dataStruct;
        }

        _scrollListWidget.SetDataList(_equipmentRowData);
        ScheduleTint();
    }

    void ScheduleTint()
    {
        // Unity's Invoke calls the named method on this component after half a second.
        Invoke(TINT_METHOD, 0.5f);
    }

    void OnTintButtons()
    {
        // SelectMode can be changed in the meantime, so the mode is checked again at call time.
        if (SelectMode == Mode.RESEARCH)
        {
            TintUpgradeableButtons();
            // The tint flags reach the rows only through this push; resetting them right after
            // keeps the next push from replaying the tint.
            _scrollListWidget.SetDataList(_equipmentRowData);
            ResetTintData();
        }
    }

    void CancelTint()
    {
        // Only the row objects the scroll list currently holds are reached.
        List<GameObject> rows = _scrollListWidget.GetWidgetGameObjects();
        foreach(GameObject go in rows)
        {
            EquipmentButtonRow row = go.GetComponent<EquipmentButtonRow>();
            row.StopRunningTintTweens();
        }
    }

    public void UpdatePendingEquipmentResearch(List<QueueItem> researchQueue)
    {
        foreach (QueueItem q in researchQueue)
        {
            // Only entries of type 1 are matched against the grid.
            if (q.ItemType != 1) // item type 1: unit equipment
                continue;
            
            // Every slot of every row is checked against each qualifying entry, and the list is
            // pushed once after all entries; flags only turn on here, while
            // NotifyEquipmentComplete turns them off.
            for (int i = 0; i < _equipmentRowData.Count; i++)
            {
                object data = _equipmentRowData[i];
                EquipmentButtonRowData dataStruct = (EquipmentButtonRowData)data;

                UpdatePendingEquipmentButton(q, ref dataStruct.weaponData);
                UpdatePendingEquipmentButton(q, ref dataStruct.armourData);
                UpdatePendingEquipmentButton(q, ref dataStruct.shieldData);
                UpdatePendingEquipmentButton(q, ref dataStruct.bagData);

                _equipmentRowData[i] = dataStruct;
            }
        }
        _scrollListWidget.SetDataList(_equipmentRowData);
    }

    void UpdatePendingEquipmentButton(QueueItem queueItem, ref EquipmentButtonData data)
    {
        if (data.equipment != null && data.equipment.Id == queueItem.ItemId)
        {
            data.researching = true;
            data.researchProgress = queueItem.Progress;
        }
    }

    void SelectEquipment(EquipmentStatusButton button)
    {
        // Selection in research mode is single across the grid: the row at the clicked level
        // selects the slot of the clicked type and every other row drops its selection.
        if (SelectMode == Mode.RESEARCH)
        {
            for (int i = 0; i < _equipmentRowData.Count; i++)
            {
                EquipmentButtonRowData rowData = (EquipmentButtonRowData)_equipmentRowData[i];

                if (rowData.level == button.Level)
                {
                    rowData.SetSelectedResearch(button.EquipmentType);
                }
                else
                {
                    rowData.UnselectResearch();
                }
                _equipmentRowData[i] = rowData;
            }

            _scrollListWidget.SetDataList(_equipmentRowData);
            // The current item is set after the rows are pushed, then reported through the event.
            _currentEquipment = button.Equipment;

            NotifyEquipmentSelected();
        }
        else if (SelectMode == Mode.EQUIPPING)
        {
            for (int i = 0; i < _equipmentRowData.Count; i++)
            {
                object data = _equipmentRowData[i];
                EquipmentButtonRowData dataStruct = (EquipmentButtonRowData)data;

                // The row containing the clicked id triggers a grid-wide pass that radio-selects
                // that id and sets the equip buttons for its type only on that row's level, then
                // the id replaces the old one of its type in the assigned list.
                if (dataStruct.Contains(button.Equipment.Id))
                {

                    RadioSelectAndEquipButtons(button.Equipment.Id, button.Equipment.Type, dataStruct.level);
                    
                    if (button.Equipment.Type == EquipmentType.WEAPON)
                    {
                        UpdateAssignedEquipment(ref _currentlyEquippedWeaponId, button.Equipment.Id);
                    }
                    else if (button.Equipment.Type == EquipmentType.ARMOUR)
                    {
                        UpdateAssignedEquipment(ref _currentlyEquippedArmourId, button.Equipment.Id);
                    }
                    else if (button.Equipment.Type == EquipmentType.SHIELD)
                    {
                        UpdateAssignedEquipment(ref _currentlyEquippedShieldId, button.Equipment.Id);
                    }
                    else if (button.Equipment.Type == EquipmentType.BAG)
                    {
                        UpdateAssignedEquipment(ref _currentlyEquippedBagId, button.Equipment.Id);
                    }
                }
            }

            _scrollListWidget.SetDataList(_equipmentRowData);
            _currentEquipment = button.Equipment;

            NotifyEquipmentSelected();
        }
    }

    void UpdateAssignedEquipment(ref int equipmentId, int newEquipmentId)
    {
        // Replaces the old id of that type at its own index, so order and length stay the same;
        // e.g. with [12, 30, 41, 55] and weapon 12 worn, picking weapon 13 gives [13, 30, 41, 55]
        // and sets the weapon field to 13.
        int index = _assignedEquipment.IndexOf(equipmentId);

        equipmentId = newEquipmentId;
        _assignedEquipment[index] = newEquipmentId;
    }

    void RadioSelectAndEquipButtons(int newlySelectedButtonId, EquipmentType type, int levelSelected)
    {
        for (int i = 0; i < _equipmentRowData.Count; i++)
        {
            object data = _equipmentRowData[i];
            EquipmentButtonRowData dataStruct = (EquipmentButtonRowData)data;
            dataStruct.RadioSelectButtons(newlySelectedButtonId);
            dataStruct.SetEquipButtons(type, (levelSelected == dataStruct.level));
            _equipmentRowData[i] = dataStruct;
        }
    }

    void NotifyEquipmentSelected()
    {
        // Nothing is raised without a listener or a selected item; the three flags are looked up
        // through the mediator at call time.
        if (onEquipmentSelected != null && _currentEquipment != null)
            onEquipmentSelected(IsUnlocked(_currentEquipment.Id), IsResearching(_currentEquipment.Id), IsUpgradeable(_currentEquipment), _currentEquipment);
    }

    void HandleEquipmentClick(GameObject go)
    {
        // The clicked object must carry an EquipmentStatusButton, whose level, type and equipment
        // drive the selection.
        SelectEquipment(go.GetComponent<EquipmentStatusButton>());
    }

    bool IsResearching(int equipmentId)
    {
        return ((EquipmentSelectWidgetMediator)_mediator).IsEquipmentResearching(equipmentId);
    }

    bool IsUnlocked(int equipmentId)
    {
        return ((EquipmentSelectWidgetMediator)_mediator).IsUnlocked(equipmentId);
    }

    bool IsUpgradeable(Equipment equipment)
    {
        return ((EquipmentSelectWidgetMediator)_mediator).IsUpgradeable(equipment);
    }
}
