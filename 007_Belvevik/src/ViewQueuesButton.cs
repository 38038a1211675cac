/*
 * Sends the player to the queue window. If the current scene is additive, it leaves that scene and
 * passes arguments asking for QueueWindow to be opened, unless that window is already showing.
 * Otherwise it hides the topmost UI and opens QueueWindow itself if it is not yet shown.
 * LocalizedLabelText sets the description, and CanCollect tints the button label green when true.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using UnityEngine;

public class ViewQueuesButton : MonoBehaviour
{
    [SerializeField]
    private UILabel _buttonLabel;
    
    [SerializeField]
    private UILabel _descriptionLabel;

    [SerializeField]
    private UIEventListener _buttonEventListener;

    private Belvevik.StateManager.API.IUIStateManager _stateManager;
    
    public string LocalizedLabelText
    {
        set
        {
            _descriptionLabel.text = value;
        }
    }

    void Awake()
    {
        _stateManager = ClientSingleton.Instance.UIStateManager;
	    _buttonEventListener.onClick -= OnClick;
		_buttonEventListener.onClick += OnClick;
    }

    private void OnClick(GameObject go)
    {
        if (ClientSingleton.Instance.TransitionManager.IsCurrentSceneAdditive())
        {
            Dictionary<string,object> args = new Dictionary<string,object>();
            // When the queue window is already showing, the arguments stay empty and the scene is
            // left without a panel request.
            if (!_stateManager.IsShowing("QueueWindow"))
            {
                args.Add("panel_to_open","QueueWindow");
                args.Add ("panel_arg", null);
            }
            ClientSingleton.Instance.TransitionManager.ExitAdditiveScene(false, args);
        }
        else
        {
            // The topmost UI is hidden even when the queue window is already showing.
            _stateManager.HideTopmostOnBgClick();
            if (!_stateManager.IsShowing("QueueWindow"))
            {
                GameObject queueWindow = _stateManager.InstantiateUI("QueueWindow");
                _stateManager.ShowUI(queueWindow);
            }
        }
    }

    public bool CanCollect
    {
        set
        {
            _buttonLabel.color = value ? Utilities.KOTR_Green_Color : Color.white;
        }
    }

    
}
