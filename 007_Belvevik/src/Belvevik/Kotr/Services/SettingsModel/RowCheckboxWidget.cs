using UnityEngine;

/// <summary>
/// Settings row with a text and a checkbox; Params carries the text's localization key.
/// </summary>
public class RowCheckboxWidget : MonoBehaviour
{
	public class Params
	{
		public Params(string textId)
		{
			TextId = textId;
		}

		public string TextId { get; private set; }
	}
}
