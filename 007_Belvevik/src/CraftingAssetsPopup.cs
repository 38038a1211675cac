/*
 * Shows a holding popup while crafting assets load, or while a commander's loot is collected.
 * InitUIFromCache reads the scene mode from the args dictionary. In loot collection mode it
 * creates a mediator that picks the loot slots that fit the free inventory space and submits them
 * at once, and OK returns to that commander in army management. In any other mode Update waits for
 * the asset bundle manager's deferred loading to finish, then closes itself and opens the crafting
 * screen in the requested mode.
 */
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using Belvevik.Shared.UI;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.Events;
using Belvevik.AssetBundleManager;
using Belvevik.Kotr.Model.Items;
using System.Collections.Generic;
using UnityEngine;

public class CraftingAssetsPopupMediator : BaseMediator
{
	public CraftingAssetsPopupMediator()
    {

    }

    /// <summary>
    /// Picks the unlocked slots whose loot fits the free space, counted separately for materials
    /// and items. Each count is checked and then decremented. For example, with 1 free material
    /// slot and three unlocked material slots, only the first is collected. No callbacks are passed
    /// with the request.
    /// </summary>
    public void CollectCommanderLoot(int commanderId)
    {
        LootSlots lootSlots = CraftingService.GetLootSlots(commanderId);
        List<LootSlot> slots = lootSlots.LootSlotList;

        List<int> slotsToCollect = new List<int>();

        int materialInvSpace = CraftingService.GetMaterialInventory().EmptySlotCount;
        int itemInvSpace = CraftingService.GetItemInventory().EmptySlotCount;

        for(int i = 0; i < slots.Count; i++)
        {
            if(!slots[i].Locked)
            {
                if(slots[i].LootItem.IsMaterial && materialInvSpace-- > 0)
                {
                    slotsToCollect.Add (i);
                }
                else if (slots[i].LootItem.IsItem && itemInvSpace-- > 0)
                {
                    slotsToCollect.Add (i);
                }
            }
        }

        CraftingService.CollectCommanderLoot(commanderId, slotsToCollect, new CallbackContainer<int>(null, null));
    }
}

public class CraftingAssetsPopup : MediatedUi, IUIManaged
{
    [SerializeField]
    private UIEventListener _okButton;
    [SerializeField]
    private UILabel _collectLootText;

    private Dictionary<string, object> _sceneArgs;
    private CraftingScene.SceneMode _sceneMode;
    private int _commanderId = -1;
    private AssetBundleManager _assetBundleManager;
    private IUIStateManager _uism;
    private bool _closing;

    public CraftingAssetsPopup()
    {

    }

    void Start()
    {
        _okButton.onClick += CloseScreen;
    }

    void Update()
    {
        // The mode check comes before the asset bundle manager is read, because that field is set
        // only outside loot collection mode. _closing makes the hand-off happen once.
        if(!_closing && _sceneMode != CraftingScene.SceneMode.LootCollection && _assetBundleManager.DeferredComplete)
        {
            _closing = true;
            _uism.HideUI(gameObject);
            // The "scene_mode" entry is removed before the rest of the args are passed on to the
            // crafting screen.
            _sceneArgs.Remove("scene_mode");
            Crafting.TriggerOpenCraftingScreen(_sceneMode, _sceneArgs);
        }
    }

    private void CloseScreen(GameObject go)
    {
        // Only loot collection mode opens the commanders screen, in army management on the same
        // commander.
        if(_sceneMode == CraftingScene.SceneMode.LootCollection)
        {
            var args = new CommanderScreenArgs();
            args.commanderIdToShow = _commanderId;
            args.mode = CommandersScreen.ScreenMode.ARMY_MANAGEMENT;

            var screen = _uism.InstantiateUI("CommandersScreen", args);
            _uism.ShowUI(screen);
        }

        _uism.HideUI(gameObject);
    }

    public void InitUIFromCache(params object[] args)
    {
        _sceneArgs = (Dictionary<string, object>)args[0];
        _sceneMode = (CraftingScene.SceneMode)_sceneArgs["scene_mode"];
        _collectLootText.gameObject.SetActive(_sceneMode == CraftingScene.SceneMode.LootCollection);

        // Loot is collected as soon as the popup is initialised, before the player presses OK.
        if(_sceneMode == CraftingScene.SceneMode.LootCollection)
        {
            _mediator = new CraftingAssetsPopupMediator();
            _commanderId = (int)_sceneArgs["commanderId"];
            (_mediator as CraftingAssetsPopupMediator).CollectCommanderLoot(_commanderId);
        }
        else
        {
            _assetBundleManager = ClientSingleton.Instance.AssetBundleManager;
            _closing = false;
        }


        _uism = ClientSingleton.Instance.UIStateManager;
    }

    public void ShowUI(OnAnimationCompleted callback)
    {
    }

    public void HideUI(OnAnimationCompleted callback)
    {
    }

    /// <summary>
    /// Releases the mediator when the popup returns to the cache, so loot mode creates a new one
    /// the next time.
    /// </summary>
    public void ReturnUIToCache()
    {
        RemoveMediator();
    }
}
