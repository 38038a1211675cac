/*
 * Shows a localized startup error dialog when Startup reports a download issue, and hides it when
 * Startup resets the error info; Reload restarts the current scene. Both event handlers are
 * attached in Awake and detached in OnDestroy.
 */
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class StartupErrorMsgSwitch : MonoBehaviour
{
	public GameObject MsgDialogGO;
	public UILabel errorMessage;
	
	/// <summary>
	/// Latches on the first error shown, so later issues are ignored until ResetErrorUI clears it.
	/// </summary>
	private bool _exisitngError;
	
	#region Event Handlers
	
	public void Awake()
	{
		Startup.OnDownloadErrorInfo += OnSomeDownloadIssue;	
		Startup.OnResetErrorInfo += ResetErrorUI;
	}

	void OnDestroy ()
	{
		Startup.OnDownloadErrorInfo -= OnSomeDownloadIssue;
		Startup.OnResetErrorInfo -= ResetErrorUI;
	}
	
	public void OnSomeDownloadIssue ( Startup.DownloadIssueType issue, string msg )
	{
		if( !_exisitngError )
		{
			switch ( issue )
			{
			// unknown only hides the dialog, and only while no error is latched.
			case Startup.DownloadIssueType.unknown:
				MsgDialogGO.SetActive(false);
				break;
			default:
				_exisitngError = true;
				MsgDialogGO.SetActive(true);
				// The key is built from the enum name; for example,
				// get_social_master_session_failed gives
				// download_error_get_social_master_session_failed.
				errorMessage.text = L10NUtils.Localize("download_error_"+issue);
				break;
			}
		}
	}
	
	private void ResetErrorUI()
	{
		_exisitngError = false;
		MsgDialogGO.SetActive(false);
	}
	
	#endregion
	
	#region UI Events
	
	public void Reload()
	{
		Belvevik.Lumberjack.Logger.LogUi( Belvevik.Lumberjack.LogLevel.INFO, "Reload" );
		ClientSingleton.Instance.TransitionManager.ReloadCurrentScene();
	}

	#endregion
	
}
