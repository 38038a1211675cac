using UnityEngine;
using Belvevik.Kotr.Events;

/// <summary>
/// Class: Additive Scene Enable Disable
/// 
/// Enables or disables a game object, depending on the current loaded additive scenes
/// </summary>
public class AdditiveSceneEnableDisable : MonoBehaviour 
{
	#region Unity Funcs
	/// <summary>
	/// Awake runs only once the object is first active, so an object that starts inactive is not
	/// subscribed until then. Removing before adding keeps one subscription per handler.
	/// </summary>
	void Awake()
	{
		//Listen to events on loading and unloading additive scenes
		TransitionManager.OnSceneAdditiveLoading -= OnAdditiveSceneLoad;
		TransitionManager.OnSceneAdditiveLoading += OnAdditiveSceneLoad;
		
		TransitionManager.OnSceneAdditiveUnloading -= OnAdditiveSceneUnload;
		TransitionManager.OnSceneAdditiveUnloading += OnAdditiveSceneUnload;
	}

	/// <summary>
	/// The handlers stay registered while the object is inactive, which lets an unload re-enable
	/// it. They must be removed here before the object goes.
	/// </summary>
	void OnDestroy()
	{
		//Stop listening to events when we're destroyed
		TransitionManager.OnSceneAdditiveLoading -= OnAdditiveSceneLoad;
		// The scene name is ignored: any additive load hides this object and any unload shows it
		// again.
		TransitionManager.OnSceneAdditiveUnloading -= OnAdditiveSceneUnload;
	}
	#endregion

	#region Callbacks
	/// <summary>
	/// Handler for when a scene is added.
	/// </summary>
	/// <remarks>This is a callback which is registered with TransitionManager.</remarks>
	/// <param name="sceneName">The name of the scene being added.</param>
	private void OnAdditiveSceneLoad(string sceneName)
	{
		//disable me
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// Handler for when a scene is removed.
	/// </summary>
	/// <remarks>This is a callback which is registered with TransitionManager.</remarks>
	/// <param name="sceneName">The name of the scene being removed.</param>
	private void OnAdditiveSceneUnload(string sceneName)
	{
		//enable me
		this.gameObject.SetActive(true);
	}
	#endregion
}
