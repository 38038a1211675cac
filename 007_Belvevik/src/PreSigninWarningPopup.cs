using UnityEngine;
using Belvevik.StateManager.API;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.DynamicLoading.Mediators;

/// <summary>
/// Class PreSigninWarningPopup.
/// </summary>
public class PreSigninWarningPopup : MonoBehaviour, IUIManaged 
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
	/// Awakes this instance.
	/// </summary>
	private void Awake()
	{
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
		// The popup is hidden before the next screen is created, so only one of the two is showing
		// at a time.
		_stateManager.HideUI(gameObject);
		
		// The same blackboard passed in InitUIFromCache is handed on to the sign-in screen.
		GameObject instance = _stateManager.InstantiateUI("SignIntoCrossPlatformAccount", _behaviourTreeBlackboard, true);
        _stateManager.ShowUI(instance);
	}
	
	/// <summary>
	/// Handles the cancel click.
	/// </summary>
	/// <param name="go"></param>
	private void HandleCancelClick(GameObject go)
	{
		// Cancelling only hides the popup and changes nothing on the blackboard.
		_stateManager.HideUI(gameObject);
	}

	/// <summary>
	/// Initializes from cache.
	/// </summary>
	/// <param name="args">Arguments.</param>
	public void InitUIFromCache(params object[] args)
	{
		// args[0] must be the DynamicLoadingNGUIMediator, or the cast throws.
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
		// The reference is cleared so the OK handler cannot use a previous load's blackboard after
		// the popup is reused.
		_behaviourTreeBlackboard = null;
	}
}
