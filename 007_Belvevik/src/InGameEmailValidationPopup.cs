// Email Validation popup telling users to check their email.

using UnityEngine;
using System;
using Belvevik.Lumberjack;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;

public class InGameEmailValidationPopup : MonoBehaviour, IUIManaged
{
	[SerializeField]
	private UILabel _emailLabel;
	
	[SerializeField]
	private UIEventListener _okButton;
	
	private IUIStateManager _stateManager;
	
	/// <summary>
	/// Registers the OK handler once; clicking it asks the shared UI state manager to hide this
	/// popup.
	/// </summary>
	private void Awake() 
	{
		_stateManager = ClientSingleton.Instance.UIStateManager;
		_okButton.onClick += HandleOKClick;
	}
	
	private void HandleOKClick(GameObject go)
	{
		_stateManager.HideUI(gameObject);
	}

	/// <summary>
	/// Expects the email address as a string in args[0]. With no args it logs and leaves the label
	/// unchanged. A non-string argument throws on the cast.
	/// </summary>
	public void InitUIFromCache(params System.Object[] args)
	{
		//Need email account
		if (args.Length < 1)
		{
			Logger.LogUi(LogLevel.ERROR, string.Format("InitUIFromCache for InGameEmailValidationPopup requires 1 args to open (email)::" + args.Length));
			return;
		}
		_emailLabel.text = (string)args[0];
	}

	/// <summary>
	/// Showing and hiding play no animation and never invoke the callback. Returning to cache keeps
	/// the label text until the next InitUIFromCache.
	/// </summary>
	public void ShowUI(OnAnimationCompleted callback)
	{
	}
	
	public void HideUI(OnAnimationCompleted callback)
	{
	}

	public void ReturnUIToCache()
	{
	}
}
