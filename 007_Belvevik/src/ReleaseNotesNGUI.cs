/*
 * A release notes panel that shows the text handed to it and asks the UI state manager to hide it
 * when its close button is clicked.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.StateManager.API;
using UnityEngine;

public class ReleaseNotesNGUI : MonoBehaviour, IUIManaged {
    public UILabel _releaseNotesLabel;
    public UIImageButton _closeButton;
	private UiModel _uiModel;

    private string _text;
    private IUIStateManager _stateManager;
    
    void Start () {
        UIEventListener.Get(_closeButton.gameObject).onClick += OnCloseClick;
        _stateManager = ClientSingleton.Instance.UIStateManager;
        // The text stored by SetReleaseNotesText is copied to the label only here, so text set
        // after Start does not reach the label.
        _releaseNotesLabel.text = _text;
    }

    public void SetReleaseNotesText(string releaseNotesText)
    {
        //the label var can be null because SetReleaseNotesText can be called
        //before the start function
        _text = releaseNotesText;
    }

    #region IUIManaged implementation
    public void InitUIFromCache(params object[] args) {
        
    }
    
    public void ShowUI(OnAnimationCompleted callback) {
        
    }
    
    public void HideUI(OnAnimationCompleted callback) {
        
    }
    
    public void ReturnUIToCache() {
        
    }   
    #endregion

    protected void OnCloseClick(GameObject go) 
    {
        // Hiding goes through the state manager rather than deactivating the object directly.
        _stateManager.HideUI(gameObject);
    }
}
