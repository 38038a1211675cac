using UnityEngine;

/// <summary>
/// Tween the box collider's size.
/// </summary>

[AddComponentMenu("NGUI/Tween/BoxCollider Size")]
[RequireComponent(typeof(BoxCollider))]
public class TweenBoxColliderSize : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    private BoxCollider _boxCollider;

    public BoxCollider cachedCollider
    {
        get {
            // Looked up once, then cached; RequireComponent keeps a BoxCollider on the object.
            if ( _boxCollider == null ) {
                _boxCollider = GetComponent<BoxCollider>();
            }
            return _boxCollider;
        }
    }

    protected override void OnUpdate (float factor, bool isFinished)
    {
        // Vector3.Lerp clamps factor to 0..1, so an overshooting curve stops at from or to.
        cachedCollider.size = Vector3.Lerp(from, to, factor);
    }
}
