/*
 * When the draggable panel snaps to a child, this copies that child's sprite colour into the named
 * colour property of TargetMaterial.
 */
using UnityEngine;
using Belvevik.Lumberjack;

[AddComponentMenu("Digit/NGUI/Draggable Panel/SetColor FromSprite")]
[RequireComponent(typeof(UIDraggablePanel))]
public class SetColorByDraggableUIIndex : MonoBehaviour 
{
	public Material TargetMaterial;

	private UISprite _sprite;
	
	public string ColorName = "_Color";


	private void Awake()
	{
		GetComponent<UIDraggablePanel>().onSnapFinished += OnSnapFinished;
	}



	public void OnSnapFinished(int index)
	{
		// Indexes at or beyond the child count are ignored.
		if(index < transform.childCount)
		{
			_sprite = transform.GetChild(index).GetComponent<UISprite>();
			// A child without a UISprite is logged and leaves the material unchanged.
			if(_sprite == null)
			{
				Logger.LogUi(LogLevel.ERROR, "SetMatColorBy - UPSprite component not found on: " + transform.GetChild(index).name);
				return;
			}
			TargetMaterial.SetColor(ColorName, _sprite.color);
		}
	}
}
