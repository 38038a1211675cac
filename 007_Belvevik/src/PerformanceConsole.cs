/*
 * Popout panel that, every frame, writes device figures into labels, along with the counts and
 * memory sizes of all loaded textures, audio clips and GameObjects. Appear places it under the
 * AlertTarget object, reveals it and renames it, so Disappear can find it and destroy it by that
 * name.
 */
using System;
using Belvevik.Kotr.Services;
using Belvevik.Lumberjack;
using UnityEngine;
using Belvevik.Kotr.Context;

public class PerformanceConsole : PopoutPanel {
 	

	private const string NAME = "PerformanceConsole";

	public UILabel _graphicsMemorySize;
	public UILabel _systemMemorySize;
	public UILabel _fillrate;
	public UILabel _processorCount;
	public UILabel _textureCount;
	public UILabel _textureMemoryUsage;
	public UILabel _audioCount;
	public UILabel _audioMemoryUsage;
	public UILabel _gameObjectCount;
	public UILabel _gameObjectUsage;

	public void Appear() {
		GameObject olayTarget = GameObject.FindWithTag("AlertTarget");
		transform.parent = olayTarget.transform;
		transform.localPosition = dismissPosition;
		transform.localScale = Vector3.one;
		RevealPanel();
		// The rename to NAME is what lets GameObject.Find in Disappear locate this object.
		name = NAME;
	}


	public void Disappear() {
		GameObject go = GameObject.Find(NAME);
		Destroy(go);
	}


	/// <summary>
	/// Sums Profiler.GetRuntimeMemorySize in megabytes by dividing bytes by 1000 twice; for
	/// example, 2,500,000 bytes adds 2.5. The profiler is switched on only for the duration of the
	/// loop.
	/// </summary>
	private float memoryForUnityObjectArray(UnityEngine.Object[] objects) {

		
		Profiler.enabled = true;
		float mem = 0;
		foreach (UnityEngine.Object obj in objects) {
		 	mem += (((float)(Profiler.GetRuntimeMemorySize(obj)) / 1000f) / 1000f);
		}
	
		Profiler.enabled = false;
		
		return mem;
	}
	
	
	void Update() {
		
		_graphicsMemorySize.text = SystemInfo.graphicsMemorySize.ToString();
		_systemMemorySize.text = SystemInfo.systemMemorySize.ToString();
		_fillrate.text = SystemInfo.graphicsPixelFillrate.ToString();
		_processorCount.text = SystemInfo.processorCount.ToString();

		// FindObjectsOfTypeAll also returns loaded assets and inactive objects. This search and
		// the memory sum are repeated for each type on every frame.
		UnityEngine.Object[] textures = Resources.FindObjectsOfTypeAll(typeof(Texture));
		_textureCount.text = textures.Length.ToString();
		_textureMemoryUsage.text = memoryForUnityObjectArray(textures).ToString();
		
		UnityEngine.Object[] audioClips = Resources.FindObjectsOfTypeAll(typeof(AudioClip));
		_audioCount.text = audioClips.Length.ToString();
		_audioMemoryUsage.text = memoryForUnityObjectArray(audioClips).ToString();
		
		UnityEngine.Object[] gameObjects = Resources.FindObjectsOfTypeAll(typeof(GameObject));
		_gameObjectCount.text = gameObjects.Length.ToString();
		_gameObjectUsage.text = memoryForUnityObjectArray(gameObjects).ToString();


	}

}
