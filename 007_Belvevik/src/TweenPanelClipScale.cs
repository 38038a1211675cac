/*
 * Animates a clipped UIPanel's clip width and height (clipRange z and w) between two sizes while
 * keeping its clip centre, and can resize a BoxCollider on the same object to match. Begin starts
 * the tween from the panel's current clip size.
 */
using UnityEngine;

/// <summary>
/// Tween the panel's clip scale (x,y).
/// </summary>

[RequireComponent(typeof(UIPanel))]
[AddComponentMenu("NGUI/Tween/Panel Scale")]
public class TweenPanelClipScale : UITweener
{
	public bool tweenBoxCollider;

	private UIPanel _panel;
	private BoxCollider _boxCollider;

	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public UIPanel cachedPanel
	{
		get
		{
			if (_panel == null)
			{
				_panel = GetComponent<UIPanel>();

				// The collider is looked up only here, together with the panel; OnUpdate reads
				// cachedPanel before checking it.
				_boxCollider = GetComponent<BoxCollider>();
			}
			return _panel;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		// With factor 0.5, from (100,50) and to (200,150), the size becomes 150 by 100; z is
		// ignored.
		Vector3 result = Vector3.Lerp(from, to, factor);

		cachedPanel.clipRange = new Vector4(cachedPanel.clipRange.x, cachedPanel.clipRange.y, result.x, result.y);

		if (_boxCollider != null && tweenBoxCollider)
			_boxCollider.size = new Vector3(result.x, result.y, _boxCollider.size.z);
	}

	public static TweenPanelClipScale Begin(GameObject go, float duration, Vector3 targetScale, bool tweenBoxCollider = false)
	{
		TweenPanelClipScale comp = Begin<TweenPanelClipScale>(go, duration);

		if (comp.cachedPanel.clipping == UIDrawCall.Clipping.None)
			throw new UnityException("Cannot tween a UIPanel clipping range if clipping is turned off.");

		// The z value of 1 is never used by OnUpdate.
		comp.from = new Vector3(comp.cachedPanel.clipRange.z, comp.cachedPanel.clipRange.w, 1);
		comp.to = targetScale;

		comp.tweenBoxCollider = tweenBoxCollider;
		
		return comp;
	}
}
