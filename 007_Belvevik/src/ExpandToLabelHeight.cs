using UnityEngine;

/// <summary>
/// Resizes a background widget to the height of a label plus padding, so the background follows
/// the label when its text or line count changes.
/// </summary>
public class ExpandToLabelHeight : MonoBehaviour
{
	public UILabel label;
	public UIWidget background;
	public int padding;

	public void Expand()
	{
		background.height = label.height + padding;
	}
}
