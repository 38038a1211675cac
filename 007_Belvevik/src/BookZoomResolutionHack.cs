/*
 * Every frame, sets the attached camera's field of view from the non-retina screen height, between
 * smallResFov and normalFov.
 */
using Belvevik.Shared.Utility;
using UnityEngine;

public class BookZoomResolutionHack : MonoBehaviour
{
    public int normalFov;
    public int smallResFov;
    
    void Update()
    {
        GetComponent<Camera>().fieldOfView = Utilities.LinearMap(Utilities.GetNonRetinaScreenSize().y, 540, 768, smallResFov, normalFov);
    }
}
