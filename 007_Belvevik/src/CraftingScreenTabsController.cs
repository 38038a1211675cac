/*
 * At Start, hides marked tabs when the civic district lacks the blacksmith upgrade and lays the
 * remaining child tabs out in one horizontal row centred on the origin, leaving the divider where
 * it is. The layout is computed only in Start.
 */
using System.Collections.Generic;
using Belvevik.Lumberjack;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using UnityEngine;

public class CraftingScreenTabsController : MediatedUi
{
    #region Constants

    private const float TAB_WIDTH = 150f;
    private const float TAB_SPACING = 8f;

    #endregion

    #region Unity Serialized Fields

    [SerializeField] private Transform _divider = null;

    #endregion

    #region Private Member variables

    private List<Transform> _excludedTabs = new List<Transform>();

    #endregion

    #region MonoBehaviour methods

    private void Start()
    {
        // Gather all the tabs that need to be excluded
        _excludedTabs.Clear();

        bool blacksmithAvailable = DistrictService.HasUpgrade(Utilities.DISTRICT_CIVIC, Utilities.BLACKSMITH_UPGRADE_ID);

        if (!blacksmithAvailable)
        {
            // Passing true also finds markers on tabs that are currently inactive.
            HideTabWhenCraftingYardNotBuilt[] excludedTabObjects = GetComponentsInChildren<HideTabWhenCraftingYardNotBuilt>(true);
            foreach (var obj in excludedTabObjects)
            {
                _excludedTabs.Add(obj.transform);
            }
        }

        // Centre the visible tabs around the origin
        int tabCount = transform.childCount - _excludedTabs.Count - 1;
        // tabCount drops the excluded tabs and one more child for the divider. Example: six
        // children with one excluded gives four tabs, a total width of 4*150 + 3*8 = 624, and x
        // values of -312, -154, 4 and 162.
        float excludedWidth = (tabCount * TAB_WIDTH) + ((tabCount - 1) * TAB_SPACING);
        float currentX = -excludedWidth / 2.0f;

        foreach (Transform childTab in transform)
        {
            // Hide excluded tabs and position the others, leaving the divider alone
            if (_excludedTabs.Contains(childTab))
            {
                childTab.gameObject.SetActive(false);
            }
            else if (childTab != _divider)
            {
                childTab.gameObject.SetActive(true);
                childTab.localPosition = new Vector3(currentX, 0f);
                currentX += TAB_WIDTH + TAB_SPACING;
            }
        }
    }

    #endregion
}
