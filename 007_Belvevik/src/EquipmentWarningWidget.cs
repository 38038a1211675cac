/*
 * Fills a warning widget's title and description labels with the given strings.
 */
using UnityEngine;

public class EquipmentWarningWidget : MonoBehaviour {
	[SerializeField]
	private UILabel _title = null;

	[SerializeField]
	private UILabel _description = null;

	public void Init ( string title, string text ) {
		_title.text = title;
		_description.text = text;
	}
}
