/*
 * Holds the map, settlement, district and gold-chest cameras for scene transitions. A holder
 * without cameras copies them from a populated holder found through
 * Resources.FindObjectsOfTypeAll. It then registers itself with the transition manager, except in
 * the LevelProgression and Crafting scenes.
 */
using Belvevik.Kotr.Services;
using UnityEngine;

public class TransitionCameraHolder : MonoBehaviour
{
	[SerializeField]
	private Camera cameraMap;

	[SerializeField]
	private Camera cameraSettlement;

	[SerializeField]
	private Camera cameraDistrict;

	[SerializeField]
	private Camera goldChestCamera;

	/// <summary>
	/// Only the settlement camera is checked to decide whether the holder is populated.
	/// </summary>
	public bool HasCameras()
	{
		return cameraSettlement != null;
	}

	private void Start()
	{
		if (!HasCameras())
		{
			TransitionCameraHolder transitionCameraHolder = null;
			TransitionCameraHolder[] array = Resources.FindObjectsOfTypeAll<TransitionCameraHolder>();
			TransitionCameraHolder[] array2 = array;
			// If several populated holders exist, the last one found is used.
			foreach (TransitionCameraHolder transitionCameraHolder2 in array2)
			{
				if (transitionCameraHolder2.HasCameras())
				{
					transitionCameraHolder = transitionCameraHolder2;
				}
			}
			if (transitionCameraHolder != null)
			{
				transitionCameraHolder.SetInternals(this);
			}
		}
		if (ClientSingleton.Instance.TransitionManager.GetCurrentSceneName() != "LevelProgression" && ClientSingleton.Instance.TransitionManager.GetCurrentSceneName() != "Crafting")
		{
			ClientSingleton.Instance.TransitionManager.SetCameraHolder(this);
		}
	}

	public void SetCameras(Camera cameraMap, Camera cameraSettlement, Camera cameraDistrict, Camera goldChestCamera)
	{
		this.cameraMap = cameraMap;
		this.cameraSettlement = cameraSettlement;
		this.cameraDistrict = cameraDistrict;
		this.goldChestCamera = goldChestCamera;
	}

	/// <summary>
	/// Copies this holder's cameras into the other holder, not the reverse.
	/// </summary>
	public void SetInternals(TransitionCameraHolder other)
	{
		other.SetCameras(cameraMap, cameraSettlement, cameraDistrict, goldChestCamera);
	}

	/// <summary>
	/// All four cameras must be assigned before this is called.
	/// </summary>
	public void DefaultCamerasActive(bool enable)
	{
		cameraMap.enabled = enable;
		cameraSettlement.enabled = enable;
		cameraDistrict.enabled = enable;
		goldChestCamera.enabled = enable;
	}
}
