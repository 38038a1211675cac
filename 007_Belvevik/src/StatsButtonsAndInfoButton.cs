using UnityEngine;

/// <summary>
/// The stats button (which expands or collapses a stats panel) and the info button of a troop
/// view. Clicks are handed to StatsButtonDelegate and InfoButtonDelegate; SetExpanded switches the
/// stats button between its expanded and collapsed look.
/// </summary>
public class StatsButtonsAndInfoButton : MonoBehaviour
{
	[SerializeField]
	private UIEventListener _statsButton;
	[SerializeField]
	private UIEventListener _infoButton;
	[SerializeField]
	private GameObject _expandedIcon;
	[SerializeField]
	private GameObject _collapsedIcon;

	public UIEventListener.VoidDelegate StatsButtonDelegate;
	public UIEventListener.VoidDelegate InfoButtonDelegate;

	private void Awake()
	{
		_statsButton.onClick += StatsButtonClicked;
		_infoButton.onClick += InfoButtonClicked;
	}

	public void SetExpanded(bool expanded)
	{
		_expandedIcon.SetActive(expanded);
		_collapsedIcon.SetActive(!expanded);
	}

	private void StatsButtonClicked(GameObject go)
	{
		if (StatsButtonDelegate != null)
		{
			StatsButtonDelegate(go);
		}
	}

	private void InfoButtonClicked(GameObject go)
	{
		if (InfoButtonDelegate != null)
		{
			InfoButtonDelegate(go);
		}
	}
}
