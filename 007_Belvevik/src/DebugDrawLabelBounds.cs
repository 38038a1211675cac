using UnityEngine;

/// <summary>
/// This component attached to a game object that contains a label which will 
/// draw an overlay that shows the absolute bounds of the label.
/// </summary>
[RequireComponent(typeof(UIWidget))]
[AddComponentMenu("Digit/NGUI/Debug/Draw Bounds Box")]
public class DebugDrawLabelBounds : MonoBehaviour
{
	private void OnGUI()
	{
		Bounds bounds = NGUIMath.CalculateAbsoluteWidgetBounds(gameObject.transform);
		Vector3 min = UICamera.currentCamera.WorldToScreenPoint(bounds.min);
		Vector3 max = UICamera.currentCamera.WorldToScreenPoint(bounds.max);
		// Screen y is flipped for GUI space. The half localScale.y offset is an empirical
		// adjustment.
		Rect r = new Rect(min.x, Screen.height - min.y - gameObject.transform.localScale.y * 0.5f, max.x - min.x, max.y - min.y);
		GUI.Box(r, string.Empty);
	}
}
