using UnityEngine;

/// <summary>
/// Settings row with a text and a slider from Min to Max in Steps steps.
/// </summary>
public class RowSliderWidget : MonoBehaviour
{
	public class Params
	{
		public Params(string textId, float min, float max, int steps)
		{
			TextId = textId;
			Min = min;
			Max = max;
			Steps = steps;
		}

		public string TextId { get; private set; }
		public float Min { get; private set; }
		public float Max { get; private set; }
		public int Steps { get; private set; }
	}
}
