using System.Collections.Generic;
using Belvevik.Kotr.Services;
using UnityEngine;
using SceneEvents = Belvevik.Kotr.Events.TransitionManager;

/// <summary>
/// Sits on a scene's UI root. The settlement and the world map are one level: on a scene change
/// between them this shows the game objects of the new one, hides those of the other, records its
/// name and reports the change as handled. It also lends the scene's fader panel to the
/// transition fades (_sfader), and starts the scene black when StartBlack is set, fading in once
/// StartBlack is cleared.
/// </summary>
public class SceneGOManager : MonoBehaviour
{
	private const string WorldMapScene = "worldmap";

	public static bool StartBlack;
	public static bool _sFadingAlready;
	public static UIPanel _sfader;

	[SerializeField]
	private UIPanel _fader;
	[SerializeField]
	private List<GameObject> _settlementObjects = new List<GameObject>();
	[SerializeField]
	private List<GameObject> _worldMapObjects = new List<GameObject>();

	private bool _fadingFromBlack;

	public string CurrentName { get; private set; }

	private void Awake()
	{
		_sfader = _fader;
		if (StartBlack)
		{
			_fadingFromBlack = true;
			_fader.alpha = 1f;
			_fader.enabled = true;
		}

		SceneEvents.OnSceneChange -= ShowScene;
		SceneEvents.OnSceneChange += ShowScene;

		ShowObjectsOf(TransitionManager.CurrentScene);
	}

	private void Update()
	{
		if (_fadingFromBlack && !StartBlack && !_sFadingAlready)
		{
			_fader.alpha = Mathf.Max(0f, _fader.alpha - Time.deltaTime);
			if (_fader.alpha <= 0f)
			{
				_fader.enabled = false;
				_fadingFromBlack = false;
			}
		}
	}

	private void OnDestroy()
	{
		SceneEvents.OnSceneChange -= ShowScene;
		if (_sfader == _fader)
		{
			_sfader = null;
		}
	}

	private void ShowScene(string sceneName)
	{
		ShowObjectsOf(sceneName);
		SceneEvents.TriggerSceneChangeHandled();
	}

	private void ShowObjectsOf(string sceneName)
	{
		CurrentName = sceneName;
		bool worldMap = sceneName == WorldMapScene;
		foreach (GameObject go in _settlementObjects)
		{
			go.SetActive(!worldMap);
		}
		foreach (GameObject go in _worldMapObjects)
		{
			go.SetActive(worldMap);
		}
	}
}
