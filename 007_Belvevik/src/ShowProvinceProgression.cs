using Belvevik.Kotr.Services;
using UnityEngine;

/// <summary>
/// Button of the scene selector that opens the province progression ("LevelProgression", loaded
/// additively over the current scene, which ExitAdditiveScene later returns to).
/// </summary>
public class ShowProvinceProgression : MonoBehaviour
{
	/// <summary>
	/// Removing first keeps a second Awake from adding the handler twice.
	/// </summary>
	private void Awake()
	{
		UIEventListener.Get(gameObject).onClick -= Show;
		UIEventListener.Get(gameObject).onClick += Show;
	}

	private void Show(GameObject go)
	{
		ClientSingleton.Instance.TransitionManager.LoadSceneWithArgs("LevelProgression", false, null, true, true);
	}
}
