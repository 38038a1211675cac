using UnityEngine;
using Belvevik.StateManager.API;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Shared.UI;
using Belvevik.Kotr.Service;

/// <summary>
/// Class PostSigninWarningPopup.
/// </summary>
public class PostSigninWarningPopup : MediatedUi, IUIManaged 
{
	/// <summary>
	/// The ok button
	/// </summary>
	[SerializeField]
	private UIEventListener _okButton;
	
	/// <summary>
	/// The cancel button
	/// </summary>
	[SerializeField]
	private UIEventListener _cancelButton;

    /// <summary>
    /// The state manager
    /// </summary>
    private IUIStateManager _stateManager;

	/// <summary>
	/// The behaviour tree blackboard
	/// </summary>
	private DynamicLoadingNGUIMediator _behaviourTreeBlackboard;
	
	/// <summary>
	/// Awokens this instance.
	/// </summary>
	protected override void Awoken()
	{
		base.Awoken();

		_stateManager = ClientSingleton.Instance.UIStateManager;
		_okButton.onClick += HandleOKClick;
        _cancelButton.onClick += HandleCancelClick;
	}
	
	/// <summary>
	/// Handles the ok click.
	/// </summary>
	/// <param name="go"></param>
	private void HandleOKClick(GameObject go)
	{
		// The credential keyed by the dummy account's ExtraUserName becomes the default before the
		// dummy account is moved to live.
		_behaviourTreeBlackboard.SetCredentialsItemAsDefault(_behaviourTreeBlackboard.GetCredentialsItemFromCrossplatformId(_behaviourTreeBlackboard.DummyAccountInfo.ExtraUserName));

		//Persist the Ad Hoc Credentials in PlayerPrefs
		_behaviourTreeBlackboard.SaveAdHocCredentialsToPlayerPrefs();

		// The popup is hidden before the tree is told the interactive phase is done.
		_stateManager.HideUI(gameObject);

		// Only load_interactive_done is set here; the other startup flags are left to other code.
		_behaviourTreeBlackboard.SetBlackboardValue("load_interactive_done", null, true);
		
		(_mediator as PostSigninWarningPopupMediator).UseNewAccount();
	}
	
	/// <summary>
	/// Handles the cancel click.
	/// </summary>
	/// <param name="go"></param>
	private void HandleCancelClick(GameObject go)
	{
		(_mediator as PostSigninWarningPopupMediator).ClearNewAccount();
		// Cancelling resets the dummy account and signs out of Google, then just hides the popup
		// without setting any startup flag.
		_stateManager.HideUI(gameObject);
	}

	/// <summary>
	/// Initializes from cache.
	/// </summary>
	/// <param name="args">Arguments.</param>
	public void InitUIFromCache(params object[] args)
	{
        // A new mediator is made on every init, unlike the login screens, which reuse theirs.
        _mediator = new PostSigninWarningPopupMediator();
		_behaviourTreeBlackboard = (DynamicLoadingNGUIMediator)args[0];
	}

	/// <summary>
	/// Shows the user interface.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void ShowUI(OnAnimationCompleted callback)
	{

	}
	
	/// <summary>
	/// Hides the user interface.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void HideUI(OnAnimationCompleted callback)
	{

	}

	/// <summary>
	/// Returns the user interface to cache.
	/// </summary>
	public void ReturnUIToCache()
	{
        // The blackboard reference is dropped along with the mediator so a cached popup keeps no
        // link to the previous load.
        RemoveMediator();
		_behaviourTreeBlackboard = null;
	}
}
