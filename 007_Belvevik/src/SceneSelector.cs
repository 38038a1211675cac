/*
 * Two buttons that move between the settlement and world map scenes. Their visibility is
 * recomputed one frame after either scene reports activation, and once at start. In the
 * LevelProgression scene, only the button for the scene that was left is hidden; elsewhere, only
 * the button for the other scene is shown. Clicks are gated by a cooldown shared through static
 * TransitionManager fields.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Belvevik.Kotr.Services;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client;
using Belvevik.Kotr.Events;
using TransitionManager = Belvevik.Kotr.Services.TransitionManager;

public class SceneSelector : MonoBehaviour, IUIManaged
{
    [SerializeField]
    private UIEventListener _settlementImageButton;

    [SerializeField]
    private UIEventListener _worldMapImageButton;

    [SerializeField]
    private ShowProvinceProgression _province;

    private TransitionManager _transitionManager;

    private void Awake()
    {
        _transitionManager = ClientSingleton.Instance.TransitionManager;
        _settlementImageButton.onClick += LoadSettlement;
        _worldMapImageButton.onClick += LoadWorldMap;
        // These are static events, so OnDestroy removes the handlers to stop them from calling
        // into a destroyed selector.
        Settlement.OnSettlementActivated += HandleSettlementActivated;
        WorldMap.OnWorldMapActivated += HandleWorldMapActivated;
    }

    private void OnDestroy()
    {
        Settlement.OnSettlementActivated -= HandleSettlementActivated;
        WorldMap.OnWorldMapActivated -= HandleWorldMapActivated;
    }

    private void HandleSettlementActivated()
    {
        StartCoroutine(SettlementActivatedCoroutine());
    }

    private IEnumerator SettlementActivatedCoroutine()
    {
        // The check waits one frame after the activation event before reading the transition
        // manager's scene names.
        yield return null;
        if (_transitionManager.GetCurrentSceneName() == "LevelProgression")
        {
            // Example: entering LevelProgression from the settlement hides the settlement button
            // and shows the world map button.
            _settlementImageButton.gameObject.SetActive(_transitionManager.PreviousSceneName != "settlement");
            _worldMapImageButton.gameObject.SetActive(_transitionManager.PreviousSceneName != "worldmap");
        }
        else 
        {
            // In the settlement itself, only the world map button is offered.
            _settlementImageButton.gameObject.SetActive(false);
            _worldMapImageButton.gameObject.SetActive(true);
        }
    }

    private void HandleWorldMapActivated()
    {
        StartCoroutine(WorldMapActivatedCoroutine());
    }

    private IEnumerator WorldMapActivatedCoroutine()
    {
        yield return null;
        if (_transitionManager.GetCurrentSceneName() == "LevelProgression")
        {
            _settlementImageButton.gameObject.SetActive(_transitionManager.PreviousSceneName != "settlement");
            _worldMapImageButton.gameObject.SetActive(_transitionManager.PreviousSceneName != "worldmap");
        }
        else
        {
            // On the world map, only the settlement button is offered.
            _settlementImageButton.gameObject.SetActive(true);
            _worldMapImageButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Unity runs this as a coroutine. It only adjusts the buttons in LevelProgression; in other
    /// scenes they keep their current state.
    /// </summary>
    private IEnumerator Start()
    {
        yield return null;
        
        if (_transitionManager.GetCurrentSceneName() == "LevelProgression")
        {
            _settlementImageButton.gameObject.SetActive(_transitionManager.PreviousSceneName != "settlement");
            _worldMapImageButton.gameObject.SetActive(_transitionManager.PreviousSceneName != "worldmap");
        }
    }

    private void LoadSettlement(GameObject go)
    {
        // Any click within the shared cooldown is ignored. Example: with _lastTransitionTime 12
        // and _cooldown 2, a click at 13.5 does nothing, while one at 14 goes ahead.
        if (Time.time < TransitionManager._lastTransitionTime + TransitionManager._cooldown)
        {
            return;
        }
        // LevelProgression is left first; if it was entered from the settlement, leaving it
        // already returns there, so no scene is loaded.
        if (_transitionManager.GetCurrentSceneName() == "LevelProgression")
        {
            _transitionManager.ExitAdditiveScene(false, null);
            if (_transitionManager.PreviousSceneName == "settlement")
            {
                return;
            }
        }
        
        // The time is recorded before loading so that the next click on either button respects the
        // cooldown.
        TransitionManager._lastTransitionTime = Time.time;
        _transitionManager.LoadScene("settlement", true);
        if (ClientSingleton.Instance.GameConfig.IsDebug)
        {
            ReloadBuffs();
        }
    }

    private void LoadWorldMap(GameObject go)
    {
        if (Time.time < TransitionManager._lastTransitionTime + TransitionManager._cooldown)
        {
            return;
        }
        if (_transitionManager.GetCurrentSceneName() == "LevelProgression")
        {
            _transitionManager.ExitAdditiveScene(false, null);
            if (_transitionManager.PreviousSceneName == "worldmap")
            {
                return;
            }
        }
        
        TransitionManager._lastTransitionTime = Time.time;
        Dictionary<string, object> args = new Dictionary<string, object>();
        // The world map is told to show the home view on arrival.
        args["command"] = WorldMapManager.SHOW_HOME_CMD;
        _transitionManager.LoadSceneWithArgs("worldmap", false, args, true, false, null);
        
        if (ClientSingleton.Instance.GameConfig.IsDebug)
        {
            ReloadBuffs();
        }
    }

    private void ReloadBuffs()
    {
    }

    #region IUIManaged Methods

    public void InitUIFromCache(object[] args)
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
