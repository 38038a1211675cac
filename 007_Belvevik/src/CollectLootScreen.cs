/*
 * Shows the loot slots a commander brought back, lets the player keep, discard or rent slots, and
 * sends the kept slot indexes to the crafting service. InitUIFromCache stores the commander id and
 * creates a mediator. The mediator's GetData feeds SetData, which marks every widget Accepted and
 * then runs ValidateData to fit the kept loot into free inventory space. Widget clicks and rentals
 * go back through the mediator's ReEvaluate. Every handler uses the commander id and the widget
 * list, so InitUIFromCache must run before any button or rental call. ReturnUIToCache drops the
 * mediator when the screen is cached.
 */
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Utility;
using Belvevik.Server.Api;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CollectLootScreen : MediatedUi, Belvevik.StateManager.API.IUIManaged
{
    [SerializeField] private UIEventListener _collectButton;
    [SerializeField] private UIEventListener _fullButton;
    [SerializeField] private UILabel _collectButtonText;
    [SerializeField] private UIEventListener _closeButton;

    [SerializeField] private List<PrefabInstantiator> _itemInstantiators;
    [SerializeField] private UIEventListener _debugBtn;

    /// <summary>
    /// There is one widget per entry in _itemInstantiators, in the same order, so a loot slot's
    /// index is also its widget index.
    /// </summary>
    private List<CollectLootWidget> lootWidgets = new List<CollectLootWidget>(3);
    /// <summary>
    /// Stays -1 until InitUIFromCache supplies the id from its first argument.
    /// </summary>
    private int _commanderId = -1;
    private int _debugClickCounter;

    protected override void Awoken()
    {
        _closeButton.onClick = delegate { ClientSingleton.Instance.UIStateManager.HideUI(gameObject); };
        for (int i = 0; i < _itemInstantiators.Count; ++i)
        {
            CollectLootWidget instantiatePrefab = _itemInstantiators[i].InstantiatePrefab<CollectLootWidget>();
            instantiatePrefab.ClickedCallback += ReEvaluate;
            instantiatePrefab.PremiumButton.OnClick += PremiumClicked;

            lootWidgets.Add(instantiatePrefab);
        }
        _collectButton.onClick += CollectClick;
        _fullButton.onClick += ViewMaterials;

        // Removing the handler before adding it keeps it attached once, even if Awoken runs again.
        _debugBtn.onClick -= OnDebugClick;
        _debugBtn.onClick += OnDebugClick;
    }

    protected void OnDebugClick(GameObject go)
    {
        _debugClickCounter++;
        // The counter must exceed 10, so the eleventh click toggles debug mode and the count
        // starts over. InitUIFromCache also sets it back to zero.
        if (_debugClickCounter > 10)
        {
            ClientSingleton.Instance.CraftItemManager.ToggleDebugMode();
            _debugClickCounter = 0;
        }
    }

    private void ViewMaterials(GameObject go)
    {
        ClientSingleton.Instance.StartCoroutine(ViewMaterialsImpl(gameObject));
    }

    /// <summary>
    /// Destroys the loot transform and switches the crafting scene first. It then waits one frame
    /// before hiding the screen object that ViewMaterials passed in.
    /// </summary>
    private static IEnumerator ViewMaterialsImpl(GameObject go)
    {
        NGUITools.DestroyImmediate(ClientSingleton.Instance.UIStateManager.SceneComponents["Loot_Collect_Transform"].gameObject);
        CraftingScene craftScene = FindObjectOfType<CraftingScene>();
        craftScene.ChangeMode(CraftingScene.SceneMode.MaterialRefinement);
        yield return null;
        ClientSingleton.Instance.UIStateManager.HideUI(go);
    }

    private void CollectClick(GameObject go)
    {
        List<int> indexToCollect = new List<int>();
        for (int i = 0; i < lootWidgets.Count; ++i)
        {
            if (lootWidgets[i].CurrentState == CollectLootWidget.State.Accepted)
                indexToCollect.Add(i);
        }
        // Only widgets in the Accepted state are sent, and the list is empty if there are none. On
        // success the screen hides itself. On error the premium buttons and the collect button are
        // returned to their idle state so the player can try again.
        CraftingService.CollectCommanderLoot(_commanderId, indexToCollect, new CallbackContainer<int>(item =>
        {
            ClientSingleton.Instance.UIStateManager.HideUI(gameObject);
        },
        error =>
        {
            for (int i = lootWidgets.Count - 1; i >= 0; --i)
            {
                lootWidgets[i].PremiumButton.ResetButton();
                _collectButton.GetComponent<UINetworkImageButton>().OnNetworkActivityComplete();
            }
        }));
    }

    private void ReEvaluate(GameObject go)
    {
        ((CollectionLootScreenMediator) _mediator).ReEvaluate();
    }

    private void PremiumClicked(GameObject gameObject)
    {
        PremiumButton button = gameObject.GetComponent<PremiumButton>();
        // The clicked button sits under an object whose TransformHolder points at the owning
        // widget, and that widget's Index is the slot to rent.
        int index = button.transform.parent.GetComponent<TransformHolder>().Holder.GetComponent<CollectLootWidget>().Index;

        CraftingService.RentSlot(
            _commanderId,
            index,
            button.PremiumValue,
            new CallbackContainer<LootSlots>
            (item =>
            {
                // The reply can arrive after the screen was hidden. Returning early then keeps it
                // from changing widgets on a screen that is no longer shown.
                if (!this.gameObject.activeSelf)
                {
                    return;
                }

                ((CollectionLootScreenMediator) _mediator).GetData(_commanderId);
                lootWidgets[index].CurrentState = CollectLootWidget.State.Accepted;
                ReEvaluate(null);
                button.ResetButton();
            },
            error =>
            {
                if (!this.gameObject.activeSelf)
                {
                    return;
                }

                ReEvaluate(null);
                button.ResetButton();
            }));
    }

    public void ValidateData(List<LootSlot> lootItems)
    {
        int materialSpacesAvail = CraftingService.GetMaterialInventory().EmptySlotCount;
        int itemSpacesAvail = CraftingService.GetItemInventory().EmptySlotCount;
        // Walks backwards, so higher slots claim free space first. Example with one free material
        // slot and three wanted materials: slot 2 gets the space and brings the count to 0, then
        // slots 1 and 0 become FullWaitForUser and bring it to -2.
        for (int i = lootItems.Count - 1; i >= 0; --i)
        {
            if (lootItems[i].Locked)
            {
                lootWidgets[i].CurrentState = CollectLootWidget.State.PremiumLocked;
            }
            else if (lootItems[i].LootItem.Type == ItemType.MATERIAL || lootItems[i].LootItem.Type == ItemType.CRAFTING_STONE)
            {
                lootWidgets[i].Validate(materialSpacesAvail > 0, false);
                // Only items the player still wants use up space, so a discarded item leaves its
                // space for the next slot.
                if (lootWidgets[i].UserWantsItem())
                {
                    materialSpacesAvail--;
                }
            }
            else if (lootItems[i].LootItem.Type == ItemType.ITEM)
            {
                lootWidgets[i].Validate(itemSpacesAvail > 0, false);
                if (lootWidgets[i].UserWantsItem())
                {
                    itemSpacesAvail--;
                }
            }
        }

        bool atLeastOneAccepted = false;
        for (int i = 0; i < lootWidgets.Count; ++i)
        {
            if (lootWidgets[i].CurrentState == CollectLootWidget.State.Accepted)
            {
                atLeastOneAccepted = true;
                break;
            }
        }

        // With nothing accepted, the button only closes the screen, so it gets the plain confirm
        // label.
        _collectButtonText.text = atLeastOneAccepted ? L10NUtils.Localize("crafting_cmdr_loot_collect_loot_button") : L10NUtils.Localize("rate_game_ok_button");

        // A negative count means more wanted materials than free slots. The collect button is then
        // replaced by the one that opens material refinement. Item space never affects this
        // choice.
        _fullButton.gameObject.SetActive(materialSpacesAvail < 0);
        _collectButton.gameObject.SetActive(materialSpacesAvail >= 0);
    }

    public void SetData(List<LootSlot> lootItems)
    {
        // Needs at least two loot slots. The inverse of slot 1's lock is passed to slot 2 as
        // prevIsLocked, which decides which rental label slot 2 shows.
        bool lastLocked = lootItems[1].Locked;
        for (int i = 0; i < lootItems.Count; ++i)
        {
            if (i == 2)
            {
                lootWidgets[i].SetData(lootItems[i], i, _commanderId, !lastLocked);
            }
            else
            {
                lootWidgets[i].SetData(lootItems[i], i, _commanderId);
            }

            // Every slot starts out accepted, and ValidateData then changes the state of those
            // that do not fit.
            lootWidgets[i].CurrentState = CollectLootWidget.State.Accepted;
        }
        ValidateData(lootItems);
    }

    public void InitUIFromCache(params object[] args)
    {
        _collectButton.gameObject.SetActive(true);
        _collectButton.GetComponent<UINetworkImageButton>().OnNetworkActivityComplete();
        _debugClickCounter = 0;

        // args[0] must be a boxed int holding the commander id, or the cast throws.
        _commanderId = (int) args[0];
        // A new mediator is created each time the screen is shown, and ReturnUIToCache removes it.
        _mediator = new CollectionLootScreenMediator(this);
        ((CollectionLootScreenMediator)_mediator).GetData(_commanderId);
    }

    public void ShowUI(Belvevik.StateManager.API.OnAnimationCompleted callback)
    {
    }

    public void HideUI(Belvevik.StateManager.API.OnAnimationCompleted callback)
    {
    }

    private void Update()
    {
        ClientSingleton.Instance.CraftItemManager.RenderCraftItems(2, 3);
    }

    public void ReturnUIToCache()
    {
        RemoveMediator();
        _mediator = null;
    }
}
