/*
 * Opens the crafting screen in the configured mode whenever the listened button is clicked.
 */
using UnityEngine;

public class OpenCraftingTab : MonoBehaviour {

	[SerializeField]UIEventListener _buttonEL;
	[SerializeField]CraftingScene.SceneMode mode;
	
	void Awake () 
  {
		_buttonEL.onClick += Clicked;
	}

	void Clicked(GameObject go)
  {
		Belvevik.Kotr.Events.Crafting.TriggerOpenCraftingScreen(mode);
	}
}
