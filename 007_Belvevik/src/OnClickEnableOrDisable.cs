using Belvevik.Lumberjack;
using UnityEngine;

[AddComponentMenu("Digit/UI/OnClick/EnableDisable GO")]
[RequireComponent(typeof(Collider))]
public class OnClickEnableOrDisable : MonoBehaviour 
{
	public GameObject Target;
	
	// Active state applied to the target on click
	[SerializeField]
	private bool OnClickActivityState;
	
	private void OnClick()
	{
		if (Target)
		{
		  // OnClickActivityState is serialized, so the value set in the inspector decides whether
		  // a click activates or deactivates the target.
		  Target.SetActive(OnClickActivityState);
		}
    	else
    	{
	      Logger.LogUi(LogLevel.ERROR, "OnClickEnableOrDisable component on " + gameObject.name + ": target is null");
		}
	}
}
