using UnityEngine;

/// <summary>
/// Settings row with a text and one radio option per entry of ButtonText, in that order.
/// </summary>
public class RowRadioOptionsWidget : MonoBehaviour
{
	public class Params
	{
		public string TextId { get; set; }
		public string[] ButtonText { get; set; }
	}
}
