// Stand-in for NGUI's UIImageButton (not the real library): shows its normal, hover, pressed or disabled sprite by its state.
using UnityEngine;

public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	/// <summary>The state kept when the object has no collider to hold it.</summary>
	bool mEnabledWithoutCollider = true;

	/// <summary>Whether the button takes input: its collider's enabled state (its own flag when it has no collider).</summary>
	public bool isEnabled
	{
		get
		{
			Collider col = collider;
			return col != null ? col.enabled : mEnabledWithoutCollider;
		}
		set
		{
			Collider col = collider;
			bool current = col != null ? col.enabled : mEnabledWithoutCollider;
			if (current == value) return;
			if (col != null) col.enabled = value;
			else mEnabledWithoutCollider = value;
			UpdateImage();
		}
	}

	void Awake()
	{
		if (target == null) target = GetComponentInChildren<UISprite>();
	}

	protected void OnEnable()
	{
		UpdateImage();
	}

	/// <summary>Shows the sprite of the current state.</summary>
	public void UpdateImage()
	{
		if (target == null) return;
		if (isEnabled) target.spriteName = UICamera.IsHighlighted(gameObject) ? hoverSprite : normalSprite;
		else target.spriteName = disabledSprite;
		target.MakePixelPerfect();
	}

	void OnHover(bool isOver)
	{
		if (isEnabled && target != null)
		{
			target.spriteName = isOver ? hoverSprite : normalSprite;
			target.MakePixelPerfect();
		}
	}

	void OnPress(bool isPressed)
	{
		if (isPressed)
		{
			if (target != null && isEnabled)
			{
				target.spriteName = pressedSprite;
				target.MakePixelPerfect();
			}
		}
		else UpdateImage();
	}

	/// <summary>Shows the hover state as if the pointer went over or off the button (an event listener's onHover).</summary>
	public void SimulateHover(GameObject go, bool isOver)
	{
		OnHover(isOver);
	}

	/// <summary>Shows the pressed state as if the button were pressed or released (an event listener's onPress).</summary>
	public void SimulatePress(GameObject go, bool isPressed)
	{
		OnPress(isPressed);
	}
}
