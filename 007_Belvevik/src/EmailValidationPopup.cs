/*
 * Popup that displays an email address passed in when it opens; OK hides it and sets
 * load_interactive_done on the mediator's blackboard. InitUIFromCache must supply the email and
 * the mediator before OK is pressed, and the other IUIManaged members do nothing.
 */
using UnityEngine;
using Belvevik;
using Belvevik.StateManager.API;
using Belvevik.Kotr.Services;
using Belvevik.StateManager.Client.Events;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Lumberjack;

/// <summary>
/// Shows an email address; confirming it lets the loading flow continue
/// </summary>
public class EmailValidationPopup : MonoBehaviour, IUIManaged
{
	[SerializeField] private UILabel _emailLabel = null;
	[SerializeField] private UIEventListener _okButton = null;

	private IUIStateManager _stateManager;
	private DynamicLoadingNGUIMediator _behaviourTreeBlackboard;

	// Use this for initialization
	void Awake()
	{
		_stateManager = ClientSingleton.Instance.UIStateManager;

		_okButton.onClick += HandleOKClick;
	}

	private void HandleOKClick(GameObject go)
	{
		_stateManager.HideUI(gameObject);
		_behaviourTreeBlackboard.SetBlackboardValue("load_interactive_done", null, true);
	}

	#region IUIManaged implementation

	public void InitUIFromCache(params object[] args)
	{

		// With fewer than two arguments it logs an error and returns, so the label and the
		// mediator reference keep their previous values.
		if (args.Length < 2)
		{
			Belvevik.Lumberjack.Logger.LogUi(LogLevel.ERROR, string.Format("InitUIFromCache for EmailValidationPopup requires 2 args to open ( email, blackboard reference)::" + args.Length));
			return;
		}

		_emailLabel.text = (string) args[0];
		// args[1] must be a DynamicLoadingNGUIMediator, since it is cast directly.
		_behaviourTreeBlackboard = (DynamicLoadingNGUIMediator) args[1];
	}

	public void ShowUI(OnAnimationCompleted callback)
	{
	}

	public void HideUI(OnAnimationCompleted callback)
	{
	}

	public void ReturnUIToCache()
	{
	}
	#endregion

}
