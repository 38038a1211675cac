/*
 * Drives a widget's size from two float fields so they can be animated: Start copies the widget's
 * size in, and Update writes them back rounded every frame.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AnimateWidgetDimensions : MonoBehaviour {
	public UIWidget widget;
	[SerializeField]
	private float width = 100;
	[SerializeField]
	private float height = 100;

	void Start () {
		if (widget != null) {
			width = widget.width;
			height = widget.height;
		}
	}

	void Update () {
		if (widget != null) {
			widget.width = Mathf.RoundToInt(width);
			widget.height = Mathf.RoundToInt(height);
		}
	}
} 
