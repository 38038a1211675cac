/*
 * Shows a fixed set of ten stone-picker widgets in two rows and reports which stone the player
 * picks. Awake builds the widgets, SetData puts the stones into widgets 1 and up with widget 0
 * left empty, and a click maps the widget id back into the stone list and raises OnStonePicked.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Services;
using UnityEngine;

public class CraftingStoneRows : MonoBehaviour
{
    #region Constants

    public const int MAX_WIDGETS = 10;        // max number of widgets to have in total
    public const int MAX_WIDGETS_PER_ROW = 5; // max number of widgets we want to show on one row

    #endregion

    #region Delegates

    public delegate void OnStonePickedDelegate(RecipeItem stone);
    public event OnStonePickedDelegate OnStonePicked
    {
        add
        {
            // Removing first keeps a handler from being added twice.
            _onStonePicked -= value;
            _onStonePicked += value;
        }
        remove
        {
            _onStonePicked -= value;
        }

    }

    #endregion

    #region Unity Serialized Member variables

    [SerializeField] private DigitWidgetContainer _row1 = null;
    [SerializeField] private DigitWidgetContainer _row2 = null;

    #endregion

    #region Private Member variables

    private OnStonePickedDelegate _onStonePicked;

    // widgets place horizontally on two rows
    private List<GameObject> _widgets1 = new List<GameObject> ();
    private List<GameObject> _widgets2 = new List<GameObject> ();

    private List<BookMaterialWidget> _craftStoneWidgets = new List<BookMaterialWidget> ();
    private List<RecipeItem> _stones = new List<RecipeItem> ();

    #endregion

    #region MonoBehaviour

    private void Awake ()
    {
        // Creates ids 0 to 8 in the loop and 9 after it, ten widgets in all; ids 0-4 land in row 1
        // and 5-9 in row 2.
        for (int i = 0; i < MAX_WIDGETS - 1; ++i) {
            CreateCraftStoneWidget (i);
        }
        CreateCraftStoneWidget (9);

        _row1.AddWidgetsInOrder (_widgets1, true);
        _row2.AddWidgetsInOrder (_widgets2, true);
    }

    #endregion

    #region Private functions

    private void CraftStoneWidgetSelected (GameObject obj)
    {
        if (_onStonePicked != null) {
            BookMaterialWidget widget = obj.GetComponent<BookMaterialWidget> ();

            // Widget ids run one ahead of stone indices because widget 0 is the empty slot.
            // Example: widget 3 maps to _stones[2]; widget 0 gives -1 and raises null.
            int stoneId = widget.GetId () - 1;

            if (stoneId >= 0 && _stones.Count > stoneId) {
                // A stone with none available raises nothing; an index with no stone behind it
                // raises null.
                if (_stones[stoneId].NumAvailable > 0) {
                    _onStonePicked(_stones[stoneId]);
                }
            } else {
                _onStonePicked(null);
            }
        }
    }

    #endregion

    #region Public functions

    /// <summary>
    /// The list is kept by reference, not copied. Widget i + 1 shows stones[i], so at most nine
    /// stones fit, and widgets past stones.Count keep their earlier data.
    /// </summary>
    public void SetData (List<RecipeItem> stones)
    {
        _stones = stones;
        _craftStoneWidgets[0].SetData ((ItemInfo)null, 0, true);
        for (int i = 0; i < stones.Count; ++i) {
            _craftStoneWidgets[i + 1].SetData (stones[i]);
        }
    }

    #endregion

    #region Helper functions

    private GameObject CreateCraftStoneWidget (int index)
    {
        // The prefab is looked up by name for every widget created.
        var craftStoneWidgetPrefab = ClientSingleton.Instance.AssetBundleManager.ResourcesLoad ("BookMaterialWidget") as GameObject;
        var craftStoneWidget = Object.Instantiate (craftStoneWidgetPrefab) as GameObject;
        var widget = craftStoneWidget.GetComponent<BookMaterialWidget> ();
        widget.IsCraftingStone = true;
        widget.SetId (index);
        widget.GetUIEventListener().onClick += CraftStoneWidgetSelected;
        _craftStoneWidgets.Add (widget);

        // add the first 5 widgets to the first row, and anything additional to the second row
        if (index < MAX_WIDGETS_PER_ROW) {
            _widgets1.Add (craftStoneWidget);
        } else {
            _widgets2.Add (craftStoneWidget);
        }

        craftStoneWidget.name = index.ToString ();

        return craftStoneWidget;
    }

    #endregion
}
