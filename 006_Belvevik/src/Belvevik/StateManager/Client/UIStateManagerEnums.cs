/*
 * Names anchors, popup priorities and UI kinds for the state manager.
 */
namespace Belvevik.StateManager.Client
{
	public enum SceneAnchor
	{
		CENTER,
		BOTTOM_LEFT,
		BOTTOM_CENTER,
		BOTTOM_RIGHT,
		RIGHT,
		TOP_RIGHT,
		TOP_CENTER,
		TOP_LEFT,
		LEFT
	}

	public enum UIPopupPriority
	{
		LOW,
		MEDIUM,
		HIGH
	}

	public enum UITypes
	{
		HUD,
		PANEL,
		/// <summary>
		/// StateManagerUtils.IsNotification treats only POPUP as a notification.
		/// </summary>
		POPUP,
		DIALOG,
		EXCLUSIVE_PANEL
	}
}
