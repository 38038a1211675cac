/*
 * Opens the crafting screen in material-refinement mode when this object is clicked, then unchecks
 * the RadioButton on the same object.
 */
using UnityEngine;
using Belvevik.Kotr.Events;

[RequireComponent(typeof(UIEventListener))]
public class LoadCraftingSceneOnClick : MonoBehaviour
{
    private UIEventListener _button;

    private void Awake()
    {
        _button = GetComponent<UIEventListener>();
        // Removing first keeps the handler registered only once.
        _button.onClick -= LoadCraftingScene;
        _button.onClick += LoadCraftingScene;
    }

    private void LoadCraftingScene(GameObject go)
    {
        Crafting.TriggerOpenCraftingScreen(CraftingScene.SceneMode.MaterialRefinement);
        gameObject.GetComponent<RadioButton>().isChecked = false;
    }
}
