using UnityEngine;

/// <summary>
/// Simple button that can be set to activate an object when the OnClick event gets sent.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Button Activate")]
public class UIButtonActivate : MonoBehaviour
{
	public GameObject target;
	public bool state = true;

	void OnClick ()
	{
		// Sets the target active or inactive per state; without a target it does nothing.
		if (target != null) NGUITools.SetActive(target, state);
	}
}
