/*
 * Turns groups of sidebar objects on or off depending on whether the current scene is the
 * settlement or the world map. It listens to the scene change event from Start and applies the
 * settlement layout at once. Depending on the mode, it either activates whole GameObjects or only
 * enables their button component.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Events;
using Belvevik.StateManager.API;
using UnityEngine;

public class SideBarSceneEnableDisable : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> _settlementEnable;
    [SerializeField]
    private List<GameObject> _worldmapEnable;

    public enum Mode
    {
        ActiveState,
        EnabledState
    }

    [SerializeField]
    private Mode _mode;

    void Start()
    {
        TransitionManager.OnSceneChange += OnSceneChange;
        // Applies the settlement layout right away rather than waiting for the first scene change.
        OnSceneChange("settlement");
    }

    void OnDestroy()
    {
       // Unsubscribing keeps the event from calling into a destroyed component.
       TransitionManager.OnSceneChange -= OnSceneChange; 
    }

    private void OnSceneChange(string name)
    {
        switch(name)
        {
            case "settlement":
                // Turning off before turning on means an object listed in both groups ends up on.
                // Scene names other than these two leave everything unchanged.
                foreach (var go in _worldmapEnable)
                {
                    SetStateBasedOnMode(go, false);
                }
                foreach (var go in _settlementEnable)
                {
                    SetStateBasedOnMode(go, true);
                }
                break;
            case "worldmap":
                foreach (var go in _settlementEnable)
                {
                    SetStateBasedOnMode(go, false);
                }
                foreach (var go in _worldmapEnable)
                {
                    SetStateBasedOnMode(go, true);
                }
                break;
        }
    }

    private void SetStateBasedOnMode(GameObject go, bool state)
    {
        if ( go != null )
        {
            // ActiveState toggles the whole object; EnabledState keeps it visible and only toggles
            // its button and icon components.
            if  ( _mode == Mode.ActiveState )
            {
                go.SetActive(state);
            }
            else if ( _mode == Mode.EnabledState )
            {
                var imgButton = go.GetComponent<UIImageButton>();
                var radioButton = go.GetComponent<RadioButton>();
                
                // An image button takes precedence over a radio button, and an object with neither
                // is left untouched.
                if (imgButton != null)
                {
                    imgButton.enabled = state;
                    var disableIcon = imgButton.GetComponent<EnableDisableIcon>();
                    if (disableIcon != null)
                    {
                        disableIcon.enabled = state;
                    }
                }
                else if ( radioButton != null )
                {
                    radioButton.enabled = state;
                    var disableIcon = radioButton.GetComponent<EnableDisableIcon>();
                    if (disableIcon != null)
                    {
                        disableIcon.enabled = state;
                    }
                }
            }
        }
    }
}
