/*
 * Moves this object's local position between its starting point and a serialized target. Additive
 * scene loads and hiding the HUD send it to the target; additive unloads and showing the HUD send
 * it back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Events.UI;

public class HudAdditiveSceneMove : MonoBehaviour
{
	[SerializeField] private Vector3 _targetPosition;
	[SerializeField] private List<string> _forSceneOnly;

	private Vector3 _originalPosition;

	private void Awake()
	{
		// Removing before adding keeps a single subscription even if this wiring runs again.
		TransitionManager.OnSceneAdditiveLoading -= OnAdditiveSceneLoad;
		TransitionManager.OnSceneAdditiveLoading += OnAdditiveSceneLoad;

		TransitionManager.OnSceneAdditiveUnloading -= OnAdditiveSceneUnload;
		TransitionManager.OnSceneAdditiveUnloading += OnAdditiveSceneUnload;

		// The HUD event's add accessor already removes the handler before adding it, so no
		// explicit removal is needed here.
		HUD.OnShowHideHUDEvent += OnShowHideHUD;

		// This is captured before any handler can move the object, so it is the position that
		// unloads and show calls restore.
		_originalPosition = transform.localPosition;
	}

	private void OnDestroy()
	{
		TransitionManager.OnSceneAdditiveLoading -= OnAdditiveSceneLoad;
		TransitionManager.OnSceneAdditiveUnloading -= OnAdditiveSceneUnload;

		HUD.OnShowHideHUDEvent -= OnShowHideHUD;
	}

	private void OnAdditiveSceneLoad(string sceneName)
	{
		// An empty list means every additive scene triggers the move; otherwise only the listed
		// scene names do.
		if (_forSceneOnly.Count == 0 || _forSceneOnly.Contains(sceneName))
		{
			transform.localPosition = _targetPosition;
		}
	}

	private void OnAdditiveSceneUnload(string sceneName)
	{
		if (_forSceneOnly.Count == 0 || _forSceneOnly.Contains(sceneName))
		{
			transform.localPosition = _originalPosition;
		}
	}

	public void OnShowHideHUD(bool show)
	{
		if (show)
		{
			transform.localPosition = _originalPosition;
		}
		else
		{
			transform.localPosition = _targetPosition;
		}
	}
}
