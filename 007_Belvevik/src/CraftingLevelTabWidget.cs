using UnityEngine;

/// <summary>
/// One item-level tab of the craft item panel. A click raises HandleLevelClick with this tab; the
/// panel then marks the picked tab selected. A level that is not available yet shows its locked
/// sprite.
/// </summary>
public class CraftingLevelTabWidget : MonoBehaviour
{
	public delegate void LevelClickDelegate(CraftingLevelTabWidget button);

	public event LevelClickDelegate HandleLevelClick;

	[SerializeField]
	private RadioButton _radioButton;

	[SerializeField]
	private UIEventListener _touch;

	[SerializeField]
	private GameObject _lockedSprite;

	private void Awake()
	{
		_touch.onClick -= OnClick;
		_touch.onClick += OnClick;
	}

	public bool IsSelected
	{
		get { return _radioButton.isChecked; }
		set { _radioButton.isChecked = value; }
	}

	/// <summary>Shows whether this item level is available.</summary>
	public void SetData(bool available)
	{
		_lockedSprite.SetActive(!available);
	}

	private void OnClick(GameObject go)
	{
		if (HandleLevelClick != null)
		{
			HandleLevelClick(this);
		}
	}
}
