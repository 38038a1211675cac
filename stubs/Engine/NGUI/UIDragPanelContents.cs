// Stand-in for NGUI's UIDragPanelContents (not the real library): hands the presses, drags and scrolls it gets to its draggable panel.
using UnityEngine;

public class UIDragPanelContents : MonoBehaviour
{
	/// <summary>The panel that is dragged; the nearest one up the hierarchy when not set.</summary>
	public UIDraggablePanel draggablePanel;

	void Start()
	{
		if (draggablePanel == null) draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
	}

	void OnPress(bool pressed)
	{
		if (enabled && draggablePanel != null) draggablePanel.Press(pressed);
	}

	void OnDrag(Vector2 delta)
	{
		if (enabled && draggablePanel != null) draggablePanel.Drag(delta);
	}

	void OnScroll(float delta)
	{
		if (enabled && draggablePanel != null) draggablePanel.Scroll(delta);
	}
}
