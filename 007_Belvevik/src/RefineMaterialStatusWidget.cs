/*
 * Status panel for the material refining view: it switches between an unselected prompt and a
 * selected material view, and the selected view shows exactly one of four groups chosen by State.
 * SetData fills the title, rarity and level labels and, in the Refine state, the cost,
 * affordability and target level. While nothing is selected, the prompt text and its radial
 * highlight fade in after a delay each time the panel is enabled or deselected. The market button
 * opens the market screen for silver.
 */
using UnityEngine;
using System.Collections;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model.Items;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.Utility;
using Belvevik.StateManager.Client;
using Belvevik.Kotr.Services;

public class 

RefineMaterialStatusWidget : MonoBehaviour {
    private static readonly string REFINE_TO_LOC_KEY = "crafting_materials_refine_to_level";

    [SerializeField]
    private GameObject _selectedGroup;
    [SerializeField]
    private GameObject _unselectedGroup;
    [SerializeField]
    private UILabel _materialTitle;
    [SerializeField]
    private UILabel _materialLevel;
    [SerializeField]
    private UILabel _selectLabel;
    [SerializeField]
    private UISprite _selectVertexColor;

    [SerializeField]
    private GameObject _refineGroup;
    [SerializeField]
    private GameObject _refineAffordGroup;
    [SerializeField]
    private GameObject _refineCannotAffordGroup;
    [SerializeField]
    private UILabel _costLabel;
    [SerializeField]
    private UILabel _refineLevelLabel;
    [SerializeField]
    private UINetworkImageButton _refineNetworkButton;
    [SerializeField]
    private UIEventListener _refineButton;
    [SerializeField]
    private UIEventListener _openMarketButton;
    
    [SerializeField]
    private GameObject _requiresBuildingGroup;
    [SerializeField]
    private PrefabInstantiator _requiresBuildingHolder;
    
    [SerializeField]
    private GameObject _notEnoughMaterialsGroup;

    [SerializeField]
    private GameObject _maxLevelAlreadyGroup;

    /// <summary>
    /// Created in Awake from the requirement prefab; SetRequirementInfo writes into it.
    /// </summary>
    private RecruitLockedRequirement _requiresButton;
    
    public bool MaterialSelected
    {
        set
        {
            _selectedGroup.SetActive(value);
            _unselectedGroup.SetActive(!value);
            // Deselecting an active widget resets the prompt to transparent and restarts the fade.
            // An inactive object cannot start coroutines, so OnEnable covers that case.
            if (gameObject.activeInHierarchy && !value)
            {
                _selectLabel.alpha = 0.0f;
                _selectVertexColor.RadialInnerColor = new Color(_selectVertexColor.RadialInnerColor.r, _selectVertexColor.RadialInnerColor.g, _selectVertexColor.RadialInnerColor.b, 0.0f);
                StartCoroutine(FadeInSelectLabel());
            }
        }
    }

    IEnumerator FadeInSelectLabel()
    {
        _selectLabel.alpha = 0.0f;
        _selectVertexColor.RadialInnerColor = new Color(_selectVertexColor.RadialInnerColor.r, _selectVertexColor.RadialInnerColor.g, _selectVertexColor.RadialInnerColor.b, 0.0f);

        // After a 2 s delay, the radial alpha rises at 2 per second until it reaches 0.5 (about
        // 0.25 s). The label alpha then rises at the same rate to 1 (about 0.5 s).
        yield return new WaitForSeconds(2.0f);

        while (_selectVertexColor.RadialInnerColor.a < 0.5f)
        {
            _selectVertexColor.RadialInnerColor = new Color(_selectVertexColor.RadialInnerColor.r, _selectVertexColor.RadialInnerColor.g, _selectVertexColor.RadialInnerColor.b, Mathf.Clamp01(_selectVertexColor.RadialInnerColor.a + Time.deltaTime * 2.0f));

            yield return null;
        }

        yield return null;

        while (_selectLabel.alpha < 1.0f)
        {
            _selectLabel.alpha = Mathf.Clamp01(_selectLabel.alpha + Time.deltaTime * 2.0f);

            yield return null;
        }
    }

    void OnEnable()
    {
        // Runs only while nothing is selected.
        if (_selectedGroup.activeSelf == false)
        {
            CraftingService craftingService = KotrContext.Instance.ServerContext.Api.Services.GetService<CraftingService>();
            // The flag is true when at least one material is owned, which selects the
            // choose-material prompt; an empty list selects the empty-inventory text.
            bool isMaterialsInventoryEmpty = craftingService.GetMyMaterials().Count > 0;
            _selectLabel.text = L10NUtils.Localize(isMaterialsInventoryEmpty ? "crafting_materials_choose_material" : "crafting_inv_materials_empty");

            _selectLabel.alpha = 0.0f;
            _selectVertexColor.RadialInnerColor = new Color(_selectVertexColor.RadialInnerColor.r, _selectVertexColor.RadialInnerColor.g, _selectVertexColor.RadialInnerColor.b, 0.0f);
            StartCoroutine(FadeInSelectLabel());
        }
    }
    
    public State CurrentState
    {
        set
        {
            // Each State value turns on its own group and turns off the other three.
            _refineGroup.SetActive(value == State.Refine);
            _requiresBuildingGroup.SetActive(value == State.RequiresBuilding);
            _notEnoughMaterialsGroup.SetActive(value == State.NotEnoughMaterials);
            _maxLevelAlreadyGroup.SetActive(value == State.MaxLevelAlready);
        }
    }
    
    void Awake()
    {
        _requiresButton = _requiresBuildingHolder.InstantiatePrefab<RecruitLockedRequirement>();
        // Starts in the unselected state.
        MaterialSelected = false;
        // Removing the handler before adding it keeps the market handler subscribed once.
        _openMarketButton.onClick -= OnMarketClick;
        _openMarketButton.onClick += OnMarketClick;
    }
    
    public void SetRequirementInfo(string buildingName, string districtId, string buildingId)
    {
        _requiresButton.DistrictId = districtId;
        _requiresButton.SetData(buildingName, buildingId);
    }
    
    public void SetData(State state, ItemInfo item, float silverRemaining, int numberItemsSelected)
    {
        CurrentState = state;

        // Materials build the title key from their own item id, crafting stones use one fixed key,
        // and any other type keeps the previous title.
        if (item.Type == ItemType.MATERIAL)
        {
            _materialTitle.text = L10NUtils.Localize(string.Format("crafting_mat_name_{0:D4}", item.ItemId));
        }
        else if (item.Type == ItemType.CRAFTING_STONE)
        {
            _materialTitle.text = L10NUtils.Localize(string.Format("crafting_mat_name_{0:D4}", 70));
        }

        // Example: rarity 2 and level 3 give the crafting_mat_rarity_0002 text, a dash, then the
        // level string passed through ToUpperDigit.
        _materialLevel.text = L10NUtils.Localize(string.Format("crafting_mat_rarity_{0:D4}", item.Rarity))
                + " - "
                + string.Format(L10NUtils.Localize("building_panel_district_level"), L10NUtils.LocalizeNumber(item.Level)).ToUpperDigit();
        
        if (state == State.Refine)
        {
            // Cost stays 0 for types other than material or stone, so those count as affordable
            // with any non-negative silver.
            int refineCost = 0;
            if (item.Type == ItemType.MATERIAL)
            {
                refineCost = item.MaterialInfo.RefineCost;
            }
            else if (item.Type == ItemType.CRAFTING_STONE)
            {
                refineCost = item.CraftingStoneInfo.RefineCost;
            }

            // A cost of 500 against 300 silver cannot be afforded, so the cannot-afford group
            // shows and the cost turns red. Equal cost and silver counts as affordable.
            bool cannotAfford = refineCost > silverRemaining;
            _costLabel.text = L10NUtils.LocalizeNumber(refineCost);
            _refineAffordGroup.SetActive(!cannotAfford);
            _refineCannotAffordGroup.SetActive(cannotAfford);
            _costLabel.color = cannotAfford ? Utilities.KOTR_Red_Color : Color.white;
            // The target level is the current level plus one, so level 3 shows refining to 4.
            _refineLevelLabel.text = string.Format(L10NUtils.Localize(REFINE_TO_LOC_KEY), L10NUtils.LocalizeNumber(item.Level + 1));
        }
    }

    private void OnMarketClick(GameObject go)
    {
        // Opens the market as a left-anchored, animated panel that closes on a background click
        // and is cached after hiding, with silver passed as the currency.
        ControllerData info = new ControllerData();
        info.Anchor = SceneAnchor.LEFT;
        info.Animated = true;
        info.AutoCacheAfterHide = true;
        info.CloseOnBgClick = true;
        info.HasBgCollider = true;
        info.IgnoreBackButton = false;
        info.TypeOfUI = UITypes.PANEL;

        GameObject market = ClientSingleton.Instance.UIStateManager.InstantiateUI("MarketTradeScreen", info, (int)SPEEDUP_CURRENCY.SILVER);
        ClientSingleton.Instance.UIStateManager.ShowUI(market);
    }

    public UIEventListener RefineButton 
    {
        get
        {
            return _refineButton;
        }
    }

    /// <summary>
    /// Tells the refine network button that its network activity has completed.
    /// </summary>
    public void ResetNetworkButton()
    {
        _refineNetworkButton.OnNetworkActivityComplete();
    }

    public enum State
    {
        Refine,
        RequiresBuilding,
        NotEnoughMaterials,
        MaxLevelAlready
    }
}
