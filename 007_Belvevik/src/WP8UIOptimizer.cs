using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using Belvevik.Kotr.Context;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Events.UI;
using Belvevik.StateManager.Client.Events;

/// <summary>
/// Static helper that, on low-LOD hardware, switches off the settlement or world map background
/// while an exclusive full-screen UI is open and switches it back on when that UI closes.
/// </summary>
public static class WP8UIOptimizer
{
    // Exclusive prefabs
    private static readonly string[] ExclusiveUIPrefabNames = new string[]{   "MilitaryScreen",
                                                                    "CommandersScreen",
                                                                    "DefensesScreen",
                                                                    "ShrineWindow",
                                                                    "ReportsList",
                                                                    "LoginDefenseReportScreen",
                                                                    "MarketTradeScreen",
                                                                    "SigilCreatorScreen",
                                                                    "LeaderboardsScreen",
                                                                    "CraftingScreen",
                                                                    "CreateItemScreen"};
    static private bool _isSetup = false;   
    static private GameObject _goSettlementRoot = null;
    static private GameObject _goWorldMapRoot = null;
    static private Camera _settlementCam = null;
    static private Camera _worldMapCam = null;
    static private UIPanel[] _settlementPanels = null;
    static private UIPanel[] _worldmapPanels = null;
    static private UILabel[] _settlementLabels = null;
    static private UILabel[] _worldmapLabels = null;
    static private GameObject _goUIRoot;
    static private Camera _uiCamera;
    static private GameObject _effectsHolderGO = null;
    static private string _lastDeactivatedGOName = string.Empty;
    static private GameObject _peopleSim = null;



    public static void OnGameStarted()
    {
        // only on low LOD hardware
        if(ClientSingleton.Instance.LOD.Category == ClientSingleton.LevelOfDetail.DeviceSpec.Low)
        {
            // Each handler is removed before it is added, so calling OnGameStarted more than once
            // leaves exactly one subscription per event.
            UIStateManagerEvents.OnUIHiddenDelegate -= OnUIHiddenEvent;
            UIStateManagerEvents.OnUIHiddenDelegate += OnUIHiddenEvent;
            UIStateManagerEvents.OnUIShownDelegate -= OnUIShownEvent;
            UIStateManagerEvents.OnUIShownDelegate += OnUIShownEvent;
            Belvevik.Kotr.Events.TransitionManager.OnSceneAdditiveLoading -= OnSceneAdditiveLoading;
            Belvevik.Kotr.Events.TransitionManager.OnSceneAdditiveLoading += OnSceneAdditiveLoading;
            Belvevik.Kotr.Events.TransitionManager.OnSceneAdditiveUnloading -= OnSceneAdditiveUnloading;
            Belvevik.Kotr.Events.TransitionManager.OnSceneAdditiveUnloading += OnSceneAdditiveUnloading;
        }

        // Runs on every LOD category; the zoom handler below also relies on the scene being set
        // up, whatever the hardware.
        FindBackgroundObjectsForDeactivation();
        
        // This subscription has no matching removal, so each call to OnGameStarted adds another
        // handler.
        SettlementControl.OnZoomChange += OnZoomChanged; // Inactive people when zoomed out on settlement

    }

    /// <summary>
    /// When an additive scene loads over an exclusive UI that is still showing, the background is
    /// hidden again. Force is passed so it also happens outside the settlement and worldmap scenes.
    /// </summary>
    private static void OnSceneAdditiveLoading(string name)
    {
        foreach( var prefabName in ExclusiveUIPrefabNames )
        {
            if(ClientSingleton.Instance.UIStateManager.IsShowing(prefabName))
            {
                IsolateUIIfExclusive(false, true, false);
                // One match is enough; hiding the background a second time would change nothing.
                break;
            }
        }
    }
    /// <summary>
    /// Restores the background when leaving an additive scene, unless an exclusive UI is still
    /// showing. Disabled children are included so panels and labels disabled earlier get re-enabled too.
    /// </summary>
    private static void OnSceneAdditiveUnloading(string name)
    {
        if (ExclusiveUIPrefabNames.Any(p => ClientSingleton.Instance.UIStateManager.IsShowing(p)))
            return;
        IsolateUIIfExclusive(true, true, true);
    }

    /// <summary>
    /// Each root is looked up only while its cached reference is missing or destroyed.
    /// GameObject.Find only returns active objects, so a root that is inactive at this point stays
    /// null.
    /// </summary>
    private static void FindBackgroundObjectsForDeactivation()
    {
        // Cameras that contain two clicky object caches. The previous version
        // of Unity used to render these disabled and processed messages of all
        // sorts - is should be safe to now not process messages and save 
        // CPU cycles.

        if(!_goSettlementRoot)
        {
            _goSettlementRoot = GameObject.Find("CameraSettlement");
            if(_goSettlementRoot)
                _settlementCam = _goSettlementRoot.GetComponent<Camera>();
        }

        if(!_goWorldMapRoot)
        { 
            _goWorldMapRoot = GameObject.Find("CameraMap");
            if(_goWorldMapRoot)
                _worldMapCam = _goWorldMapRoot.GetComponent<Camera>();
        }

        if(!_goUIRoot)
        {
            _goUIRoot = GameObject.Find("CameraUI");
            if(_goUIRoot)
            _uiCamera = _goUIRoot.GetComponent<Camera>();
        }

        if(!_effectsHolderGO)
        {
            _effectsHolderGO = GameObject.Find("effectsHolder");
        }
    }


    /// <summary>
    /// When a UI is shown, if it's in the Exclusive list, disable the background.
    /// </summary>
    /// <param name="prefabName"></param>
    public static void OnUIShownEvent(string prefabName)
    {

        if (ExclusiveUIPrefabNames.Contains(prefabName))
        {
            IsolateUIIfExclusive();
        }
    }


    /// <summary>
    /// When a UI is hidden, if it's in the Exclusive list and no other exclusive UI is showing, enable the background.
    /// </summary>
    /// <param name="prefabName"></param>
    public static void OnUIHiddenEvent(string prefabName, string parent)
    {

        if (ExclusiveUIPrefabNames.Contains(prefabName) &&
            !ExclusiveUIPrefabNames.Any(p => p != prefabName && ClientSingleton.Instance.UIStateManager.IsShowing(p)))
        {
            IsolateUIIfExclusive(true);
        }
    }


    /// <summary>
    /// Checks if there's an exclusive show and turns off conflicting background cameras.
    /// </summary>
    public static void IsolateUIIfExclusive(bool show = false, bool force = false, bool alsoSeachForDisabledItems = false)
    {
        string sceneName = ClientSingleton.Instance.TransitionManager.GetCurrentSceneName();

        // Outside settlement and worldmap the background roots are not expected to be in use, so
        // nothing is done unless the caller forces it.
        if (sceneName != "settlement" &&
            sceneName != "worldmap" &&
            !force)
            return;


        if (!_isSetup)
            FindBackgroundObjectsForDeactivation();

        // The HUD is shown or hidden in step with the background.
        HUD.TriggerOnShowHideHUDEvent(show);

        // Only one background is toggled: the settlement when its root is active, otherwise the
        // world map. Both roots and the UI camera must have been found by now or this throws.
        if (_goSettlementRoot.activeSelf)
        {
            // Disable the Settlement panels, labels and camera to avoid them competing with other UI for input processing.
            _settlementPanels = _goSettlementRoot.GetComponentsInChildren<UIPanel>(alsoSeachForDisabledItems);
            EnableDisableBehavioursOfArray(_settlementPanels, show);
            _settlementLabels = _goSettlementRoot.GetComponentsInChildren<UILabel>(alsoSeachForDisabledItems);
            EnableDisableBehavioursOfArray(_settlementLabels, show);
            _settlementCam.enabled = show;
            _effectsHolderGO.SetActive( show );
        }
        else
        {
            // On the world map, disabled children are always included, so a restore also
            // re-enables components that were disabled before the hide.
            _worldmapPanels = _goWorldMapRoot.GetComponentsInChildren<UIPanel>(true);
            EnableDisableBehavioursOfArray(_worldmapPanels, show);
            _worldmapLabels = _goWorldMapRoot.GetComponentsInChildren<UILabel>(true);
            EnableDisableBehavioursOfArray(_worldmapLabels, show);
            _worldMapCam.enabled = show;
        }

        // When not forced, this branch is always taken because of the early return above. Only
        // forced calls from other scenes reach the else.
        if (sceneName == "settlement" || sceneName == "worldmap")
        {
            // Microsoft have specific requirements for the clear color of the UI camera and we may have switched this for the provnce DOF camera.
            if (show)
                _uiCamera.clearFlags = CameraClearFlags.Depth;
            else
            {
                // Clear the UI camera to a solid black background while the background cameras are disabled.
                _uiCamera.clearFlags = CameraClearFlags.SolidColor;
                // The background cameras are off, so a solid black clear stops the last rendered
                // frame from showing through.
                _uiCamera.backgroundColor = Color.black;
            }

        }
        // Leaderboards, Help Us Improve etc will all hit here. (tentative assumption).
        else
            _uiCamera.clearFlags = CameraClearFlags.Depth;
    }

    /// <summary>
    /// Sets enabled on every element. Throws on a null array or a null element.
    /// </summary>
    private static void EnableDisableBehavioursOfArray(MonoBehaviour[] array, bool enable)
    {
        for(int i = 0; i < array.Length; i++)
        {
            array[i].enabled = enable;
        }
    }


    /// <summary>
    /// Checks if there's an exclusive show and turns off conflicting background cameras.
    /// </summary>
    public static void IsolateUIIfExclusiveOLD(bool restoreAll = false)
    {
        // Get a list of all cached cameras
        var cameras = Resources.FindObjectsOfTypeAll(typeof(Camera));
        
        // An empty name means nothing is hidden yet, so this call hides; otherwise it restores the
        // object it recorded.
        if (_lastDeactivatedGOName == string.Empty)
        {
            // Look through Camera.allCameras
            for (int i = 0; i < cameras.Length; i++)
            {
                GameObject go = ((Camera)cameras[i]).gameObject;

                // Is this an active background object?
                if(go.activeSelf)
                {
                    // Is this the Settlement camera?
                    if(go.name == "CameraSettlement" || go.name == "CameraMap")
                    {
                        go.SetActive(false); // Deactivate
                        _lastDeactivatedGOName = go.name;
                    }
                }

            }
        }
        else // There is a background object deactivated
        {
            for (int i = 0; i < cameras.Length; i++)
            {
                GameObject go = ((Camera)cameras[i]).gameObject;

                if(go.name == _lastDeactivatedGOName)
                {
                    go.SetActive(true);
                    _lastDeactivatedGOName = string.Empty;
                }
            }
        }
    }


    /// <summary>
    /// A web view is treated the same as an exclusive UI: the background is hidden while it is
    /// open.
    /// </summary>
    public static void OnWebViewOpening()
    {
        IsolateUIIfExclusive();
    }


    public static void OnWebViewClosing()
    {
        IsolateUIIfExclusive(true);

    }

    /// <summary>
    /// Turns the settlement's people simulation and building animations off when zoomed out, and
    /// while the user setting has animations disabled.
    /// </summary>
    public static void OnZoomChanged(float normalisedZoomValue)
    {
        if( ClientSingleton.Instance.TransitionManager.GetCurrentSceneName() == "settlement" )
        {
            if( !_peopleSim )
            {
                _peopleSim = GameObject.Find("PeopleSim");
            }

            if( _peopleSim )
            {
                // Example: a zoom value of 2.0 keeps everything active, while 2.1 deactivates it.
                bool activate = normalisedZoomValue > 2.0f ? false : true;        // On speed 2x or greater zooms - deactivate.
                // Check also if graphic option is deactivate animations.
                activate = activate && UserPrefs.GetBool( "settlement_animations", true ); 

                _peopleSim.SetActive( activate ); // Inactivate

                // Assumes this object exists whenever PeopleSim does; a failed Find throws here.
                GameObject.Find("Settlement (SettlementManager)").
                    GetComponent<SettlementManager>().EnableBuildingAnimations( activate );
            }
        }
    }
}
