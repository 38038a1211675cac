using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Shared.Mil2;
using UnityEngine;
using Resources = Belvevik.Kotr.Model.Resources;

/// <summary>
/// A cost panel: a title over a grid of resource icons (SingleResource items), each with the cost in
/// that resource, red when the kingdom's current resources do not cover it. SetCosts and
/// UpdateCanAfford may come in either order; each redraws the items with both the latest costs and
/// the latest resources.
/// </summary>
public class ResourcesWidget : DistrictWidgetsGrid
{
	[SerializeField]
	private UILabel _title;
	[SerializeField]
	private GameObject _background;

	private ResourceBundle _costs;
	private Resources _resources;

	public void SetTitle(string title)
	{
		_title.text = title;
	}

	public void SetTitleActive(bool active)
	{
		_title.gameObject.SetActive(active);
	}

	public void EnableBackground(bool enabled)
	{
		_background.SetActive(enabled);
	}

	/// <summary>
	/// With setFlagsFromCosts the panel shows exactly the resources whose cost is not zero;
	/// otherwise it keeps the resources chosen by SetFlags and only updates the amounts.
	/// </summary>
	public void SetCosts(ResourceBundle costs, bool setFlagsFromCosts = true)
	{
		_costs = costs;
		if (setFlagsFromCosts)
		{
			SetFlags(costs.Silver != 0, costs.Timber != 0, costs.Stone != 0, costs.Ore != 0, costs.Food != 0);
		}
		else
		{
			RefreshItems();
		}
	}

	public void SetCosts(ICostQuery costs, bool setFlagsFromCosts)
	{
		SetCosts(new ResourceBundle(costs.SilverCost, costs.FoodCost, costs.StoneCost, costs.TimberCost, costs.OreCost, 0), setFlagsFromCosts);
	}

	/// <summary>
	/// Returns whether the resources cover every cost (true while no costs are set).
	/// </summary>
	public bool UpdateCanAfford(Resources resources)
	{
		_resources = resources;
		RefreshItems();

		return CanAfford(ResourceTypes.SILVER) && CanAfford(ResourceTypes.TIMBER) && CanAfford(ResourceTypes.STONE)
			&& CanAfford(ResourceTypes.ORE) && CanAfford(ResourceTypes.FOOD);
	}

	protected override void SetupItem(SingleDistrictGridItem item, ResourceTypes resourceType, int order)
	{
		base.SetupItem(item, resourceType, order);

		((SingleResource)item).Init(resourceType, _defaultVariantType, _sizeType, GetCost(resourceType), CanAfford(resourceType));
	}

	/// <summary>
	/// Setting the same flags again sets every shown item up anew.
	/// </summary>
	private void RefreshItems()
	{
		SetFlags(_useSilver, _useTimber, _useStone, _useOre, _useFood);
	}

	private int GetCost(ResourceTypes resourceType)
	{
		if (_costs == null)
		{
			return 0;
		}

		switch (resourceType)
		{
			case ResourceTypes.SILVER: return _costs.Silver;
			case ResourceTypes.TIMBER: return _costs.Timber;
			case ResourceTypes.STONE: return _costs.Stone;
			case ResourceTypes.ORE: return _costs.Ore;
			case ResourceTypes.FOOD: return _costs.Food;
			default: return 0;
		}
	}

	private bool CanAfford(ResourceTypes resourceType)
	{
		int cost = GetCost(resourceType);
		if (cost == 0)
		{
			return true;
		}
		return _resources != null && _resources.GetAvailableAmount(resourceType) >= cost;
	}
}
