/*
 * Each frame, fits a target camera's viewport to the screen rectangle spanned by two transforms,
 * so that camera renders only inside that region. The corners are projected through the first
 * orthographic camera named "CameraUI".
 */
using UnityEngine;

public class CameraRectClipper : MonoBehaviour
{
    [SerializeField]
    private Transform _screenSpacePoint1;
    [SerializeField]
    private Transform _screenSpacePoint2;
    [SerializeField]
    private Camera _targetCamera;

    public Camera TargetCamera
    {
        get { return _targetCamera; }
    }

    /// <summary>
    /// Point 1 gives the lower-left viewport corner and point 2 the upper-right. Example: (0.25,
    /// 0.25) and (0.75, 0.75) give Rect(0.25, 0.25, 0.5, 0.5); swapped points give a negative width
    /// and height.
    /// </summary>
    private void ReCalcCameraRect()
    {
        Camera uiCamera = null;
        foreach (var currentCamera in Camera.allCameras)
        {
            if (currentCamera.orthographic && currentCamera.name == "CameraUI")
            {
                uiCamera = currentCamera;
                break;
            }
        }
        
        var viewRect1 = uiCamera.WorldToViewportPoint(_screenSpacePoint1.position);
        var viewRect2 = uiCamera.WorldToViewportPoint(_screenSpacePoint2.position);
        
        _targetCamera.rect = new Rect(viewRect1.x, viewRect1.y, viewRect2.x - viewRect1.x, viewRect2.y - viewRect1.y);
    }

    void Start()
    {
        ReCalcCameraRect();
    }

    // Update is called once per frame
    void Update()
    {
        ReCalcCameraRect();
    }
}
