using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A row of pips under the commander roster: one pip per roster position, the first numActive of
/// them shown as active.
/// </summary>
public class RosterActiveIndicatorWidget : MonoBehaviour
{
	[SerializeField]
	private List<UISprite> _pips = new List<UISprite>();

	[SerializeField]
	private string _activeSpriteName;

	[SerializeField]
	private string _inactiveSpriteName;

	/// <summary>Shows numPositions pips (at most as many as the widget has) with the first numActive active.</summary>
	public void Init(int numPositions, int numActive)
	{
		for (int i = 0; i < _pips.Count; i++)
		{
			_pips[i].gameObject.SetActive(i < numPositions);
			_pips[i].spriteName = (i < numActive) ? _activeSpriteName : _inactiveSpriteName;
		}
	}
}
