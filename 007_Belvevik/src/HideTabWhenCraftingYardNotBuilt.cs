/*
 * Marker component with no members; CraftingScreenTabsController hides child tabs carrying it when
 * the blacksmith upgrade is missing.
 */
using UnityEngine;

public class HideTabWhenCraftingYardNotBuilt : MonoBehaviour
{
}
