/*
 * Turns one spinner object on or off when the UI state manager raises its spinner events. It
 * subscribes in Awake and unsubscribes in OnDestroy, not in OnEnable and OnDisable, so disabling
 * the component does not stop it from following those events.
 */
using UnityEngine;
using Belvevik.StateManager.API;

using Belvevik.StateManager.Client.Events;

public class PanelLoadingSpinnerHolder : MonoBehaviour, IUIManaged
{
	[SerializeField]
	private GameObject _spinnerObject;

	private void Awake()
	{
		UIStateManagerEvents.OnSpinnerHideDelegate += HideSpinner;
		UIStateManagerEvents.OnSpinnerShownDelegate += ShowSpinner;
	}

	private void OnDestroy()
	{
		// Unsubscribing here keeps the static events from calling into a destroyed object.
		UIStateManagerEvents.OnSpinnerHideDelegate -= HideSpinner;
		UIStateManagerEvents.OnSpinnerShownDelegate -= ShowSpinner;
	}

	private void HideSpinner()
	{
		this._spinnerObject.SetActive(false);
	}

	private void ShowSpinner() 
	{
		this._spinnerObject.SetActive(true);
	}

	#region IUIManaged implementation

	/// <summary>
	/// None of the IUIManaged members does anything, so showing, hiding or caching this holder
	/// leaves the spinner alone; only the spinner events change it.
	/// </summary>
	public void InitUIFromCache (params object[] args)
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
