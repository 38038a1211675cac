/*
 * Each frame, turns UICamera multi-touch on only while the UI state manager reports no open
 * overlays, and off otherwise.
 */
using Belvevik.Kotr.Services;
using Belvevik.StateManager.API;
using UnityEngine;

[RequireComponent(typeof(UICamera))]
public class MultiTouchStateManager : MonoBehaviour
{
	private UICamera _uiCamera;

	private IUIStateManager _stateManager;

	private void Awake()
	{
		_uiCamera = base.gameObject.GetComponent<UICamera>();
		_stateManager = ClientSingleton.Instance.UIStateManager;
	}

	private void Update()
	{
		_uiCamera.allowMultiTouch = (_stateManager.GetUIOverlayCount() == 0);
	}
}
