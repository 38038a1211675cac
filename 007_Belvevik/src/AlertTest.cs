/*
 * Button handlers that show fixed confirm-only alerts through Utilities.ShowAlert, or load the
 * debug console scene after recording the current scene name.
 */
using UnityEngine;
using Belvevik.Kotr.Context;
using Belvevik.Shared.Utility;
using Belvevik.StateManager.API;

public class AlertTest : MonoBehaviour {
  
	public void ShowTestAlert() {
		Utilities.ShowAlert(Alert.AlertType.confirmOnly,"Test Alert 1", "Test1 body.\nTest.");			
	}

	public void ConsoleButtonPress() {
		// The current scene name is stored on the shared context before LoadLevel replaces the
		// level.
		KotrContext.Instance.LastSceneName = Application.loadedLevelName;
		Application.LoadLevel("debugconsole");
	}

	public void NotCompleteAlert() {
		Utilities.ShowAlert(Alert.AlertType.confirmOnly,"Feature Unfinished", "Not testable");
	}
	
	public void NoPurchasesAlert() {
		Utilities.ShowAlert(Alert.AlertType.confirmOnly, "Add Gold", "Soon you will be able to add gold to your account.");
	}
}
