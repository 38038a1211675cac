using UnityEngine;

/// <summary>
/// Heading row of the settings; Params carries the heading's localization key.
/// </summary>
public class RowTitleWidget : MonoBehaviour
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
