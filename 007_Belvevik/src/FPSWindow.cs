/*
 * Clicking the FPS readout toggles its label between one line and unlimited lines, resizes its
 * collider, and toggles the log window panel.
 */
using UnityEngine;
using System.Collections;

using Belvevik.Kotr.Services;

public class FPSWindow : MonoBehaviour
{
	public UILabel label;
	public BoxCollider collider;
	public ExpandToLabelHeight expander;
	
	IEnumerator OnClick()
	{
		label.maxLineCount = (label.maxLineCount == 1 ? 0 : 1);
		// Waits one frame so the label's height reflects the new line count before the expander
		// and collider read it.
		yield return null;
		expander.Expand();
		// The collider is 150 wide and twice the label's height.
		collider.size = new Vector3(150, label.height * 2, 1);

		// Toggle log window
		if (ClientSingleton.Instance.UIStateManager.GetPanelIdOnTop() == "LogWindow")
		{
			ClientSingleton.Instance.UIStateManager.HideTopmostOnBgClick();
		}
		else
		{
			GameObject panel = ClientSingleton.Instance.UIStateManager.InstantiateUI("LogWindow");
			ClientSingleton.Instance.UIStateManager.ShowUI(panel);
		}
	}
}
