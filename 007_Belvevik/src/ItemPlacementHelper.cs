using UnityEngine;
using Belvevik.Kotr.Services;
using Belvevik;
using Belvevik.Kotr;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Items;
using Belvevik.Shared.Utility.Locale;

/// <summary>You need to use this class as the parent for the items. 
/// see item info prefab for reference. By doing so, you can precisely control how items show up in inventory/crafting
/// without even opening the prefab. 
/// make sure it's in the root prefab so that it grabs the prefab that gets set in ggui, 
/// and can avoid script bindings.</summary>
[ExecuteInEditMode]
public class ItemPlacementHelper : MonoBehaviour
{
	public Transform iconTransform;
	public Transform inventroyTransform;
	public Transform craftingTransform;
	public Transform itemHolder; //used for rotating ui items, actual 3d item name doesn't matter
	public Color BgColor;
	public Color GlowColor;


	//this is for inventory rotation
	public float MaxXAxisRotation;
	public float MinXAxisRotation;

	public State state;

	public Size size;


	public enum State
	{
		icon,
		inventory,
		crafting
	}

	public enum Size
	{
		tiny,
		normal,
		large,
	}

	/// <summary>
	/// Copies the chosen view's local position, rotation and scale onto itemHolder so one model can
	/// be placed per view.
	/// </summary>
	public void SetAndApplyState(State newState)
	{
		state = newState;
		ApplyState();
	}

	void ApplyState()
	{
		// Any state outside the three cases leaves this null and the copy below throws.
		Transform currentTransform = null;
		switch (state)
		{
			case State.icon:
				currentTransform = iconTransform;
				break;
			case State.crafting:
				currentTransform = craftingTransform;
				break;
			case State.inventory:
				currentTransform = inventroyTransform;
				break;
		}
		itemHolder.localPosition = currentTransform.localPosition;
		itemHolder.localRotation = currentTransform.localRotation;
		itemHolder.localScale = currentTransform.localScale;
	}
}
