using UnityEngine;

[RequireComponent (typeof (Camera))]
[RequireComponent (typeof (UICamera))]

public class CameraCullReset : MonoBehaviour
{	
	public LayerMask eventReceiverMask;
	
	private void Start ()
	{
		Reset();
	}

    /// <summary>
    /// This resets the cull filter with the event receiver mask enabled.
    /// We have a panel that disables the event receiver, so that class will enable the canvas after the cull has 
    /// been reset to restore the canvas that we disabled.
    /// </summary>
    public void Reset()
    {
        Camera cam = GetComponent<Camera>();
        // The culling mask is set from the event receiver mask, so a layer is drawn only if it
        // also receives events.
        cam.cullingMask = (int)eventReceiverMask;
        
        // If we don't do it this way, the cull won't reset.
        UICamera uiCam = GetComponent<UICamera>();
        uiCam.eventReceiverMask = eventReceiverMask;

        // Turning the camera off and on again makes the new culling mask take effect.
        cam.enabled = false;
        cam.enabled = true;   
    }   
}
