/*
 * Keeps a UIGrid of per-resource items, one for each resource whose _use flag is set, laid out in
 * the fixed _order of silver, timber, stone, ore and food. Awake builds the dictionary and calls
 * the virtual Setup before the first Reset. Reset compares the flags with the items already
 * present, adding, refreshing or destroying items, and sets _refreshGrid whenever the set changes
 * so that Refresh repositions the grid only then. Subclasses fill items through the empty
 * SetupItem hook.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Shared.Mil2;
using Belvevik.Shared.Utility;
using UnityEngine;

public class DistrictWidgetsGrid : MonoBehaviour 
{
	/// <summary>
	/// Used as the UIGrid's maxPerLine in Setup, so items wrap after two per line.
	/// </summary>
	private const int MAX_PER_LINE =  2;

	[SerializeField] 
	protected UIGrid _grid;
	[SerializeField] 
	protected SingleDistrictGridItem.Size _sizeType;
	[SerializeField] 
	protected SingleDistrictGridItem.Variant _defaultVariantType;

	/// <summary>
	/// Set when items were added or removed; Refresh clears it and repositions the grid only while
	/// it is set.
	/// </summary>
	protected bool _refreshGrid;

	[SerializeField]
	protected bool _useSilver = true;
	[SerializeField]
	protected bool _useTimber = true;
	[SerializeField]
	protected bool _useStone = true;
	[SerializeField]
	protected bool _useOre = true;
	[SerializeField]
	protected bool _useFood= true;

	[SerializeField]
	protected string _prefabName = "SingleResource";

	public Dictionary<ResourceTypes, SingleDistrictGridItem> ActiveSingleDistrictGridItems { get; protected set; }
	protected ResourceTypes[] _order = 
	{
		ResourceTypes.SILVER, ResourceTypes.TIMBER, ResourceTypes.STONE, ResourceTypes.ORE, ResourceTypes.FOOD
	};

	private void Awake()
	{
		// The enum's value count is just the starting capacity; entries are added only for
		// resources in use.
		ActiveSingleDistrictGridItems = new Dictionary<ResourceTypes, SingleDistrictGridItem>(Enum.GetValues(typeof(ResourceTypes)).Length);
		Setup();
		Reset();
	}

	private void Start()
	{
		_grid.Reposition(true);
	}

	protected virtual void Setup()
	{
		_grid.maxPerLine = MAX_PER_LINE;
	}

	/// <summary>
	/// Sets the flag first so Refresh repositions even if the item set has not changed.
	/// </summary>
	public void ForceRefresh()
	{
		_refreshGrid = true;
		Refresh();
	}

	private void Refresh()
	{
		if (_refreshGrid)
		{
			_refreshGrid = false;
			_grid.repositionNow = true;
			_grid.Reposition(true);
		}
	}

	/// <summary>
	/// Replaces all five flags and applies them right away through Reset.
	/// </summary>
	public void SetFlags(bool useSilver, bool useTimber, bool useStone, bool useOre, bool useFood)
	{
		_useSilver = useSilver;
		_useTimber = useTimber;
		_useStone = useStone;
		_useOre = useOre;
		_useFood = useFood;

		Reset();
	}

	public void SetState(bool enabled)
	{
		foreach (SingleDistrictGridItem item in ActiveSingleDistrictGridItems.Values)
		{
			item.SetState(enabled);
		}
	}
	
	private bool UsingResource(ResourceTypes resourceType)
	{
		
		bool usingResource =
			resourceType == ResourceTypes.SILVER && _useSilver ||
			resourceType == ResourceTypes.TIMBER && _useTimber ||
			resourceType == ResourceTypes.STONE && _useStone ||
			resourceType == ResourceTypes.ORE && _useOre ||
			resourceType == ResourceTypes.FOOD && _useFood;
		
			return (usingResource);
	}

	/// <summary>
	/// cnt is the resource's position in _order and goes to the item as its order. Example: turning
	/// timber off while a timber item exists removes the TIMBER entry (position 1) and marks the
	/// grid for repositioning, while an existing silver item (position 0) only goes through
	/// SetupItem again.
	/// </summary>
	private void Reset()
	{
		for (int cnt=0; cnt < _order.Length; cnt++)
		{
			bool alreadyActive = ActiveSingleDistrictGridItems.ContainsKey(_order[cnt]);
			
			if (UsingResource(_order[cnt]))
			{
				if (!alreadyActive)
				{
					AddNewGridItem(_order[cnt], _defaultVariantType, cnt);
					_refreshGrid = true;
				}
				else
				{
					SetupItem(ActiveSingleDistrictGridItems[_order[cnt]], _order[cnt], cnt);
				}
			}
			else 
			{
				if (!UsingResource(_order[cnt]) && alreadyActive)
				{
					RemoveGridItem(_order[cnt]);
					_refreshGrid = true;
				}
			}
		}
		Refresh();
	}

	private void RemoveGridItem(ResourceTypes districtId)
	{
		SingleDistrictGridItem item = ActiveSingleDistrictGridItems[districtId];
		ActiveSingleDistrictGridItems.Remove(districtId);
		// Destroy is deferred until the end of the frame, so the item is deactivated first to hide
		// it at once.
		item.gameObject.SetActive(false);
		Destroy(item.gameObject);
	}
	
	private void AddNewGridItem(ResourceTypes districtId, SingleDistrictGridItem.Variant variant, int order)
	{
        
        // SetupItem runs before the dictionary entry is added; Reset calls this only for resources
        // with no entry, so the Add cannot hit a duplicate key.
        SingleDistrictGridItem singleDistrictwidget = Utilities.InstantiatePrefab(_prefabName).GetComponent<SingleDistrictGridItem>();
        singleDistrictwidget.gameObject.transform.parent = _grid.transform;
        singleDistrictwidget.gameObject.transform.localPosition = Vector3.zero;
        singleDistrictwidget.gameObject.transform.localScale = Vector3.one;
        SetupItem(singleDistrictwidget, districtId, order);
        ActiveSingleDistrictGridItems.Add(districtId, singleDistrictwidget);
	}

	protected virtual void SetupItem(SingleDistrictGridItem item, ResourceTypes districtId, int order)
	{
		
	}
}
