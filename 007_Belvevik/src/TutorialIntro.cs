/*
 * Shows the tutorial intro with an advisor portrait and a dismiss button. Clicking the button
 * raises the tutorial-dismissed event and hides this UI through the state manager. InitUIFromCache
 * resets the button and loads the portrait from the asset bundle, and ReturnUIToCache unloads it,
 * so the two calls come in pairs.
 */
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Services;
using Belvevik.StateManager.API;
using UnityEngine;

public class TutorialIntro : MonoBehaviour, IUIManaged
{
	[SerializeField]
	private UINetworkImageButton _button;

	[SerializeField]
	private UITexture _advisorTexture;

	private Texture2D _advisorTex;

	private void Start()
	{
		UIEventListener.Get(_button.gameObject).onClick += ButtonClicked;
	}

	private void ButtonClicked(GameObject go)
	{
		LevelProgression.TriggerOnTutorialIntroDismissed();
		ClientSingleton.Instance.UIStateManager.HideUI(base.gameObject);
	}

	public void InitUIFromCache(params object[] args)
	{
		// Puts the button back into its normal, enabled state in case an earlier use left it
		// pressed or busy.
		_button.gameObject.SetActive(true);
		_button.ForceState(UINetworkImageButton.State.kNormal);
		_button.OnNetworkActivityComplete();
		_advisorTex = ClientSingleton.Instance.AssetBundleManager.LoadAsset("commanderImages/advisor_bust_01", typeof(Texture2D)) as Texture2D;
		_advisorTexture.mainTexture = _advisorTex;
	}

	public void ShowUI(OnAnimationCompleted callback)
	{
		SceneGOManager.StartBlack = false;
	}

	public void HideUI(OnAnimationCompleted callback)
	{
	}

	public void ReturnUIToCache()
	{
		// The null check means a second return, or one without a load, unloads nothing.
		if (_advisorTex != null)
		{
			ClientSingleton.Instance.AssetBundleManager.UnloadAsset(_advisorTex);
			_advisorTex = null;
		}
	}
}
