using UnityEngine;

/// <summary>
/// Settings row with a text and one button; Params carries their localization keys.
/// </summary>
public class RowButtonWidget : MonoBehaviour
{
	public class Params
	{
		public string TextId { get; set; }
		public string ButtonTextId { get; set; }
	}
}
