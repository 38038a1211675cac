/*
 * Animates a BoxCollider's center along a straight line. Begin takes the collider's current center
 * as the start and the given target as the end, and each update moves x and y only.
 */
using UnityEngine;

/// <summary>
/// Tween the box collider's center.
/// </summary>

[AddComponentMenu("NGUI/Tween/BoxCollider Position")]
[RequireComponent(typeof(BoxCollider))]
public class TweenBoxColliderCenter : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    private BoxCollider _boxCollider;

    public BoxCollider cachedCollider
    {
        get {
            // Caches the lookup so each update doesn't call GetComponent again.
            if ( _boxCollider == null ) {
                _boxCollider = GetComponent<BoxCollider>();
            }
            return _boxCollider;
        }
    }

    protected override void OnUpdate (float factor, bool isFinished)
    {
        Vector3 pos = Vector3.Lerp(from, to, factor);
        // The z of from and to is ignored and the collider keeps its own z. For example, from
        // (0,0,5) and to (10,4,9) at factor 0.5 give a center of (5,2,current z).
        cachedCollider.center = new Vector3( pos.x, pos.y, cachedCollider.center.z );
    }

    /// <summary>
	/// Start the tweening operation.
	/// </summary>
	static public TweenBoxColliderCenter Begin (GameObject go, float duration, Vector3 targetCenter)
    {
        TweenBoxColliderCenter comp = UITweener.Begin<TweenBoxColliderCenter>(go, duration);
        comp.from = new Vector3( comp.cachedCollider.center.x, comp.cachedCollider.center.y, comp.cachedCollider.center.z );
        comp.to = targetCenter;
        return comp;
    }
}
