/*
 * Error popup whose OK button closes it together with LoginLinkAccountWithSocialScreen when that
 * screen is on the UI stack. It takes no init arguments, and its IUIManaged members do nothing.
 */
using UnityEngine;
using Belvevik.StateManager.API;
using Belvevik.Kotr.Services;

public class GameCenterSigninErrorPopup : MonoBehaviour, IUIManaged
{
	[SerializeField] private UIImageButton _okButton = null;

	private IUIStateManager _stateManager = null;

	private void Awake()
	{
		_stateManager = ClientSingleton.Instance.UIStateManager;

		UIEventListener.Get(_okButton.gameObject).onClick += HandleOKClick;
	}

	private void HandleOKClick(GameObject go)
	{
		GameObject loginLinkScreen = _stateManager.GetFromStack("LoginLinkAccountWithSocialScreen");
		// When the lookup returns null, only this popup is hidden.
		if (loginLinkScreen != null)
		{
			_stateManager.HideUI(loginLinkScreen);
		}

		_stateManager.HideUI(gameObject);
	}

	#region IUIManaged implementation

	public void InitUIFromCache(params object[] args)
	{

		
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
