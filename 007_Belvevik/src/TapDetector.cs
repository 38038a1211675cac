using UnityEngine;
using Belvevik.Shared.Utility;

/// <summary>
/// This scripts checks if a user has tapped on the object he's attached to.
/// Tapping is defined as a quick press and moving the finger no more that 9 pixels
/// in the time he's pressing. If pressing is more than .5 seconds or his finger
/// moved more pixels, we will not call his delegate.
/// It works with a raytrace cast so in order for it to work, the object needs to
/// have a collider attached to it, other than that 
/// you need to make sure nothing is between your camera, and the collider that you
/// are scanning.
/// </summary>
[RequireComponent(typeof(Collider))]
public class TapDetector : MonoBehaviour
{
    public bool _restrictTapArea = false;
    public UIPanel _restrictAreaPanel = null;
    
    public float _maxTapTime = 0.3f;
    public float _maxTapTimeMobile = 0.5f;
    public float _maxMoveDistanceMouse = 1.0f;
    public float _maxMoveDistanceMobile = 9.0f;
    
    public delegate void TapDelegate(GameObject tappedObject); 
    public event TapDelegate OnTapped;
    
    private bool _tapDown = false;
    private Vector3 _lastHitPoint = Vector3.zero;
    private float _tapDownTime = 0f;
    private Matrix4x4 _lastTransformMatrix;
    
    /// <summary>
    /// A press records the time and the hit point; a release fires OnTapped only if it is fast
    /// enough and close enough to the press point.
    /// </summary>
    public void OnPress(bool pressed)
    {
        if (pressed)
        {
            _tapDownTime = Time.time;            
            _lastTransformMatrix = transform.worldToLocalMatrix;
            // The hit point is stored in the object's local space as it was at press time, and the
            // release uses the same matrix, so movement is measured in that frame.
            _lastHitPoint = _lastTransformMatrix.MultiplyPoint(UICamera.lastHit.point);                       
            if (_restrictTapArea && _restrictAreaPanel != null)
            {                                                
                // When restricted, a press outside the panel's clip area never sets _tapDown, so
                // its release is ignored.
                Vector4 areaPanelRect = NGUIMath.CreateRectFromCenterWidthHeight(Vector4.zero, _restrictAreaPanel.clipRange);
                Matrix4x4 restrictAreaMatrix = _restrictAreaPanel.transform.localToWorldMatrix;
                Vector3 restrictedMinArea = restrictAreaMatrix.MultiplyPoint3x4(new Vector3(areaPanelRect.x, areaPanelRect.y, 0f));
                Vector3 restrictedMaxArea = restrictAreaMatrix.MultiplyPoint3x4(new Vector3(areaPanelRect.z, areaPanelRect.w));
                Vector3 currRayHitPoint = UICamera.lastHit.point;
                
                bool isXBetween = (currRayHitPoint.x >= restrictedMinArea.x) && (currRayHitPoint.x <= restrictedMaxArea.x);
                bool isYBetween = (currRayHitPoint.y >= restrictedMaxArea.y) && (currRayHitPoint.y <= restrictedMinArea.y);

                if (!isXBetween || !isYBetween)
                {
                    return;
                }
            }            
            _tapDown = true;
        }
        else if (_tapDown)
        {
            float timeDiff = Time.time - _tapDownTime;
            // The time limit is 0.5 s on mobile and 0.3 s otherwise, by default.
            if (timeDiff < (Utilities.InMobileRuntime() ? _maxTapTimeMobile : _maxTapTime))
            {
                Vector3 hitPoint = _lastTransformMatrix.MultiplyPoint(UICamera.lastHit.point);
                // Only x and y are compared; depth is ignored.
                float distance = Vector2.Distance(new Vector2(_lastHitPoint.x, _lastHitPoint.y), new Vector2(hitPoint.x, hitPoint.y));
                bool inArea = false;
                if (Utilities.InMobileRuntime())
                {
                    inArea = distance <= _maxMoveDistanceMobile;
                }
                else
                {
                    inArea = distance <= _maxMoveDistanceMouse;
                }
                
                if (inArea && OnTapped != null)
                {
                    OnTapped(gameObject);
                }
            }
                       
            // The press state is cleared on every release, tap or not.
            _tapDown = false;
        }
    }
}
