/*
 * Shows an item's craft cost and one status group. UpdateCosts writes the localized cost and picks
 * a resource icon; UpdateCraftability toggles the cost, can-craft, cannot-afford,
 * missing-materials and inventory-full groups from a CraftabilityReport. The getters hand out
 * button listeners so other code can attach handlers.
 */
using UnityEngine;

using Belvevik.Shared.Utility;
using Belvevik.Shared.UI;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Items;
using Belvevik.Shared.Utility.Locale;

public class CraftGroup : MonoBehaviour
{
    [SerializeField]
    private UILabel _craftCost;

    [SerializeField]
    private GameObject _costGroup;
    [SerializeField]
    private GameObject _canCraftGroup;
    [SerializeField]
    private GameObject _cannotAffordGroup;
    [SerializeField]
    private GameObject _missingMaterialsGroup;
    [SerializeField]
    private GameObject _inventoryFullGroup;
    [SerializeField]
    private GameObject _cannotCraftDivider;

    [SerializeField]
    private UISprite _costResourceIcon;

    [SerializeField]
    private UIImageButton _craftButton;

    [SerializeField]
    private UIEventListener _getResourcesButtonEL;
    [SerializeField]
    private UIEventListener _viewMaterialsButtonEL;
    [SerializeField]
    private UIEventListener _viewItemsButtonEL;

    public UIEventListener GetCraftButtonEl()
    {
	    // Looks up the listener on the craft button on every call instead of holding a reference.
	    return _craftButton.GetComponent<UIEventListener>();
    }

	public UIEventListener GetResourcesButtonEL()
	{
		return _getResourcesButtonEL;
	}

	public UIEventListener GetViewMaterialsButtonEL()
	{
		return _viewMaterialsButtonEL;
	}

	public UIEventListener GetViewItemsButtonEL()
	{
		return _viewItemsButtonEL;
	}

    /// <summary>
    /// Picks the cost icon by resource type; Silver and any unlisted type share the silver icon.
    /// </summary>
    public void UpdateCosts(ResourceTypes type, int cost)
    {
        // LocalizeNumber formats the integer for display before the icon is chosen.
        _craftCost.text = L10NUtils.LocalizeNumber(cost);
        switch (type)
        {
            case ResourceTypes.SILVER:
                Utilities.ChangeSprite(_costResourceIcon, "icon_18px_silver");
                break;
            case ResourceTypes.FOOD:
                Utilities.ChangeSprite(_costResourceIcon, "icon_18px_food");
                break;
            case ResourceTypes.ORE:
                Utilities.ChangeSprite(_costResourceIcon, "icon_18px_ore");
                break;
            case ResourceTypes.STONE:
                Utilities.ChangeSprite(_costResourceIcon, "icon_18px_stone");
                break;
            case ResourceTypes.TIMBER:
                Utilities.ChangeSprite(_costResourceIcon, "icon_18px_timber");
                break;
            default:
                Utilities.ChangeSprite(_costResourceIcon, "icon_18px_silver");
                break;
        }
    }

    /// <summary>
    /// showCostAndCraft matters only when crafting is possible: false keeps the can-craft group
    /// visible but hides the cost and the craft button.
    /// </summary>
    public void UpdateCraftability(CraftabilityReport report, bool showCostAndCraft = true)
    {
        if (report.CanCraftitem)
        {
            _craftCost.color = Color.white;

            _costGroup.SetActive(showCostAndCraft);
            _craftCost.color = Color.white;
            _inventoryFullGroup.SetActive(false);
            _missingMaterialsGroup.SetActive(false);
            _cannotAffordGroup.SetActive(false);
            _canCraftGroup.SetActive(true);
            _craftButton.gameObject.SetActive(showCostAndCraft);
            _cannotCraftDivider.SetActive(false);

        }
        else
        {
            // No failure branch changes the craft button, and if all three checks pass while
            // CanCraftitem is false only this divider is switched on.
            _cannotCraftDivider.SetActive(true);
            // Failure reasons are checked in a fixed order, so a report with a full inventory and
            // missing materials shows only the inventory-full group.
            if (!report.HasSufficientInventorySpace)
            {
                _costGroup.SetActive(false);
                _inventoryFullGroup.SetActive(true);
                _missingMaterialsGroup.SetActive(false);
                _cannotAffordGroup.SetActive(false);
                _canCraftGroup.SetActive(false);

            }
            else if (!report.HasRequiredMaterials)
            {
                _costGroup.SetActive(false);
                _inventoryFullGroup.SetActive(false);
                _missingMaterialsGroup.SetActive(true);
                _cannotAffordGroup.SetActive(false);
                _canCraftGroup.SetActive(false);

            }
            else if (!report.HasSufficientResources)
            {

                // With space and materials but too few resources, the cost stays visible in red
                // next to the cannot-afford group.
                _craftCost.color = Utilities.KOTR_Red_Color;

                _costGroup.SetActive(true);
                _craftCost.color = Utilities.KOTR_Red_Color;
                _inventoryFullGroup.SetActive(false);
                _missingMaterialsGroup.SetActive(false);
                _cannotAffordGroup.SetActive(true);
                _canCraftGroup.SetActive(false);

            }
        }
    }
}
