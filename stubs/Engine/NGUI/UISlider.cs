// Stand-in for NGUI's UISlider (not the real library): keeps its value (0-1), fires onValueChange and sends functionName to its receiver.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public delegate void OnValueChange(float val);

	/// <summary>The object that gets functionName(value) when the value changes.</summary>
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";
	/// <summary>Called with the new value.</summary>
	public OnValueChange onValueChange;

	[SerializeField] float rawValue = 1f;

	public float sliderValue
	{
		get { return rawValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (rawValue == v) return;
			rawValue = v;
			if (onValueChange != null) onValueChange(rawValue);
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, rawValue, SendMessageOptions.DontRequireReceiver);
		}
	}
}
