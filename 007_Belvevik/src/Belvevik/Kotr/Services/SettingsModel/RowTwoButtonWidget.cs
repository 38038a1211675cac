using UnityEngine;

/// <summary>
/// Settings row with a text and two buttons; Params carries their localization keys.
/// </summary>
public class RowTwoButtonWidget : MonoBehaviour
{
	public class Params
	{
		public string TextId { get; set; }
		public string Button1TextId { get; set; }
		public string Button2TextId { get; set; }
	}
}
