/*
 * Announces that a crafting set is complete and offers a button to view the crafted item. SetData
 * takes the set in args[1] and the item id in args[2] and builds localization keys from
 * zero-padded ids. Clicking the button either opens the crafting screen on the recipe list with
 * the item id, or, inside the Crafting scene, opens the recipe on the crafting screen already on
 * the stack and closes the popup.
 */
using Belvevik;
using Belvevik.Kotr.Model.Items;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Events;
using Belvevik.StateManager.API;
using System.Collections.Generic;
using UnityEngine;

public class CraftItemReadyPopup : MonoBehaviour, IPopupWidget
{
    [SerializeField]
    private UILabel _setLabel;
    [SerializeField]
    private UILabel _itemNameLabel;
    [SerializeField]
    private UIEventListener _viewButton;
    
    /// <summary>
    /// The D4 format pads ids to four digits. For example, set 7 gives the key
    /// crafting_sets_name_0007.
    /// </summary>
    readonly static string SET_NAME_KEY = "crafting_sets_name_{0:D4}";
    readonly static string SET_COMPLETE_KEY = "crafting_complete_set";
    readonly static string ITEM_NAME_KEY = "crafting_item_name_{0:D4}";

    private string _imagePath;
    private IUIStateManager _stateManager;
    private int _itemId;

    private void Awake()
    {
        _stateManager = ClientSingleton.Instance.UIStateManager;
    }

    /// <summary>
    /// The handler is removed before it is added so the click is registered only once.
    /// </summary>
    private void Start()
    {
        _viewButton.onClick -= ViewItemClick;
        _viewButton.onClick += ViewItemClick;
    }

    public void ViewItemClick(GameObject go)
    {
        // Outside the Crafting scene the crafting screen is opened with the item id passed under
        // the key "item_id".
        if (!ClientSingleton.Instance.TransitionManager.GetCurrentSceneName().Equals("Crafting"))
        {
            var args = new Dictionary<string, object>();
            args.Add("item_id", _itemId);
            Crafting.TriggerOpenCraftingScreen(CraftingScene.SceneMode.RecipeList, args);
        }
        else
        {
            // Inside the scene the crafting screen is taken from the state manager's stack. The
            // popup frame (the parent object) is hidden because this branch does not change
            // scenes.
            _stateManager.GetFromStack("CraftingScreen").GetComponent<CraftingScreen>().OpenRecipe(_itemId);
            _stateManager.HideUI(transform.parent.gameObject);
        }
    }

    public void SetData(params object[] args)
    {
        // No image is shown (ShowImage returns false), so the path stays empty.
        _imagePath = string.Empty;
        ItemSet set = (ItemSet) args [1];
        _itemId = (int)args[2];
        _setLabel.text = string.Format(L10NUtils.Localize(SET_COMPLETE_KEY),
            L10NUtils.Localize(string.Format(SET_NAME_KEY, set.Id)));
        _itemNameLabel.text = L10NUtils.Localize(string.Format(ITEM_NAME_KEY, _itemId));
    }

    #region Implementations of IPopupWidget
    public bool IsImageGrayScale()
    {
        return false;
    }

    public bool ShowCloseButton()
    {
        return true;
    }

    public bool ShowImage()
    {
        return false;
    }

    public bool ShowGlow()
    {
        return true;
    }

    public string GetTexturePath()
    {
        return _imagePath;
    }

    public float GetBgHeight()
    {
        return 0f;
    }
    #endregion
}
