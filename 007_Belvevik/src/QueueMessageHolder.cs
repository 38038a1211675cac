/*
 * Shows text in either a one-line or a two-line group, activating only that group and writing only
 * its label.
 */
using UnityEngine;

public class QueueMessageHolder : MonoBehaviour 
{
	[SerializeField] UILabel _oneLineLabel;
	[SerializeField] GameObject _oneLineGroup;
	[SerializeField] UILabel _twoLineLabel;
	[SerializeField] GameObject _twoLineGroup;
	

	public void Show(bool oneLine, string text)
	{
		_oneLineGroup.SetActive(oneLine);
		_twoLineGroup.SetActive(!oneLine);
		if(oneLine)
		{
			_oneLineLabel.text = text;
		}
		else
		{
			_twoLineLabel.text = text;
		}

	}
}
