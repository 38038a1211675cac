/*
 * Handlers that open the debug or performance console through the client's popup panels manager.
 */
using Belvevik.Kotr.Services;
using UnityEngine;

public class DevPanel : MonoBehaviour {

	private void OnDebugConsoleClick() {
		ClientSingleton.Instance.PopupPanelsManager.ShowDebugConsole();
	}
	
	private void OnPerformanceConsoleClick() {
		ClientSingleton.Instance.PopupPanelsManager.ShowPerformanceConsole();
	}
}
