using UnityEngine;

/// <summary>
/// A text label inside a clipped, draggable panel, so text longer than the given area can be
/// scrolled. SetData sizes the area and sets the text; each new Text moves the view back to the top.
/// </summary>
public class ScrollableLabel : MonoBehaviour
{
	[SerializeField]
	private UILabel _label;
	[SerializeField]
	private UIPanel _panel;
	[SerializeField]
	private UIDraggablePanel _draggablePanel;
	[SerializeField]
	private BoxCollider _collider;

	public string Text
	{
		get { return _label.text; }
		set
		{
			_label.text = value;
			_draggablePanel.ResetPosition();
		}
	}

	/// <summary>
	/// The area's top-left corner is the object's origin: the clip area and the drag collider are
	/// centred at (width / 2, -height / 2), and the label wraps at width.
	/// </summary>
	public void SetData(float width, float height, string text)
	{
		_label.width = (int)width;
		_panel.clipRange = new Vector4(width * 0.5f, -height * 0.5f, width, height);
		_collider.center = new Vector3(width * 0.5f, -height * 0.5f, 0f);
		_collider.size = new Vector3(width, height, 0f);
		Text = text;
	}
}
