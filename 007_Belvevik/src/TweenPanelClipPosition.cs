/*
 * Slides a UIPanel's clip rectangle, and optionally a BoxCollider's center, along a straight line.
 * Begin records the current clip x and y as the start and the given vector as the end, and each
 * update interpolates x and y while keeping the clip size (z, w) and the collider's z.
 */
using UnityEngine;

/// <summary>
/// Tween the panel's clip position.
/// </summary>

[AddComponentMenu("NGUI/Tween/Panel Position")]
[RequireComponent(typeof(UIPanel))]
public class TweenPanelClipPosition : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;
    public bool tweenBoxCollider = false;

    private UIPanel _panel;
    private BoxCollider _boxCollider;

    public UIPanel cachedPanel
    {
        get {
            if (_panel == null) {
                _panel = GetComponent<UIPanel>();
                // The collider is looked up only here, together with the panel. If the object has
                // none, OnUpdate skips the collider step.
                _boxCollider = GetComponent<BoxCollider>();
            }
            return _panel;
        }
    }

    protected override void OnUpdate (float factor, bool isFinished)
    {
        Vector3 pos = Vector3.Lerp(from, to, factor);
        cachedPanel.clipRange = new Vector4( pos.x, pos.y, cachedPanel.clipRange.z, cachedPanel.clipRange.w );

        if ( _boxCollider != null && tweenBoxCollider ) {
            _boxCollider.center = new Vector3( pos.x, pos.y, _boxCollider.center.z );
        }
    }

    /// <summary>
	/// Start the tweening operation.
	/// </summary>
	static public TweenPanelClipPosition Begin (GameObject go, float duration, Vector3 targetScale, bool tweenBoxCollider = false)
    {
        TweenPanelClipPosition comp = UITweener.Begin<TweenPanelClipPosition>(go, duration);
        // The z of 1 has no effect, because OnUpdate reads only x and y.
        comp.from = new Vector3( comp.cachedPanel.clipRange.x, comp.cachedPanel.clipRange.y, 1 );
        comp.to = targetScale;
        comp.tweenBoxCollider = tweenBoxCollider;
        return comp;
    }
}
