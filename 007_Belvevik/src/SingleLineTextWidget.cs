/*
 * Single-line label widget: Init sets its bounds and offsets the label, and SetLabelText sets
 * text, width, pivot and colour in one call.
 */
using Belvevik.Shared.UI;
using UnityEngine;

public class SingleLineTextWidget : MonoBehaviour
{
	[SerializeField]
	private DigitWidgetContainerBounds _bounds;

	[SerializeField]
	private UILabel _label;

	public int MaxWidthFromBounds
	{
		get
		{
			return Mathf.RoundToInt(_bounds.Extents.width);
		}
	}

	public Color LabelColor
	{
		get
		{
			return _label.color;
		}
		set
		{
			_label.color = value;
		}
	}

	public void Init(Rect bounds, int indentLabelX, int indentLabelY)
	{
		_bounds.Extents = bounds;
		// Keeps the label's existing z so only its x and y indent change.
		float z = _label.gameObject.transform.localPosition.z;
		_label.gameObject.transform.localPosition = new Vector3(indentLabelX, indentLabelY, z);
	}

	public void SetLabelText(string text, UIWidget.Pivot pivot, int maxWidth, Color color)
	{
		_label.width = maxWidth;
		_label.text = text;
		_label.pivot = pivot;
		LabelColor = color;
	}
}
