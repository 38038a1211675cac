/*
 * Places a crafting button over a scene object and opens the crafting screen in material
 * refinement mode when it is clicked. Update follows the object each frame, but only after
 * SetupMenu has supplied the scene and UI cameras.
 */
using UnityEngine;

public class CraftingMenu : MonoBehaviour {

	[SerializeField]UIImageButton _button;
	[SerializeField]TweenGroup _tweenGroup;
	[SerializeField]HelpLabel _helpLabel;
	[SerializeField]GameObject _holder;
	[SerializeField]GameObject _helperLabelGroup;
	
	Camera _cam;
	Camera _uicam;
	/// <summary>
	/// Scales the object's x and y before projection; a position of (10, 5) is sampled at (14.2,
	/// 1.6).
	/// </summary>
	Vector2 _magicOffset = new Vector2(1.42f, 0.32f);
  
	void Start () 
  {
    if (_tweenGroup != null)
    {
      _tweenGroup.Play(true);
    }
    _helpLabel.SetText("TRINITY_CIVIC_CRAFTING_YARD");
	}
	
	void Awake () 
  {
		UIEventListener.Get(_button.gameObject).onClick += Clicked;
	}
	
  void Clicked(GameObject go)
  {
		Belvevik.Kotr.Events.Crafting.TriggerOpenCraftingScreen(CraftingScene.SceneMode.MaterialRefinement);
	}
	
	
	/// <summary>
	/// Maps the scaled world point to the scene camera's viewport, then to UI world space. The
	/// holder and helper label are placed there, keeping this object's z.
	/// </summary>
	void Update () 
  {
		if(_cam != null)
    {
			Vector3 objScreen = new Vector3(transform.position.x * _magicOffset.x,transform.position.y * _magicOffset.y, transform.position.z);
			Vector3 pointInViewport = _cam.WorldToViewportPoint(objScreen);
			Vector3 pointinWorldUi = _uicam.ViewportToWorldPoint(pointInViewport);

			_holder.transform.position = new Vector3(pointinWorldUi.x, pointinWorldUi.y, transform.position.z);

			_helperLabelGroup.transform.position = new Vector3(pointinWorldUi.x, pointinWorldUi.y, transform.position.z);
		}
	}

	public void SetupMenu(Camera cam,Camera uicam)
  {
		_cam = cam;
		_uicam = uicam;
	}

}
