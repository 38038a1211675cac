/*
 * In debug builds, this copies its own enabled state onto TargetGO: enabling it shows the target
 * and disabling it hides the target, or the reverse when Invert is set.
 */
using Belvevik.Kotr.Services;
using UnityEngine;

public class DevBuildToggleOtherGO : MonoBehaviour {

	public GameObject TargetGO;

	public bool Invert;

	void OnEnable () {
		if (ClientSingleton.Instance.GameConfig.IsDebug && TargetGO != null) {
			TargetGO.SetActive(!Invert);
		}
	}

	void OnDisable () {
		if (ClientSingleton.Instance != null && ClientSingleton.Instance.GameConfig.IsDebug && TargetGO != null) {
			TargetGO.SetActive(Invert);
		}
	}
}
