/*
 * Side-menu button that works with a CreateUIOnClick component on the same object. In Awake it
 * caches the UI state manager and that component. When it loses selection, it asks the state
 * manager to hide the UI the component created and clears the reference, so a later call finds
 * nothing to hide. It can also swap its icon sprite by name.
 */
using UnityEngine;
using Belvevik.StateManager.API;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Services.ClientConfig;
using Belvevik.Shared.Utility;
using Belvevik.View.Shared.UI.Behaviours;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;

[RequireComponent(typeof(CreateUIOnClick))]
public class SideIconButton : MonoBehaviour
{
    #region Delegates

    public delegate void OnPanelOpened(SideIconButton button, GameObject panelObject);

    #endregion

    public UISprite _icon;
    public UISprite _selectedBackground;
    public UISprite _unselectedBackground;
    public TweenGroup _toggleTween;

    public string _id;

    public OnPanelOpened _panelOpened;

    public CreateUIOnClick _createUIComp;

    private IUIStateManager _stateManager;

    protected virtual void Awake()
    {
        _stateManager = ClientSingleton.Instance.UIStateManager;

        _createUIComp = this.gameObject.GetComponent<CreateUIOnClick>();
    }

    private void OnLostSelection()
    {
        if(_createUIComp.UIGameObject != null)
        {
            _stateManager.HideUI(_createUIComp.UIGameObject);
            _createUIComp.UIGameObject = null;
        }
    }

    public void SetIcon(string spriteName)
    {
        _icon.spriteName = spriteName;
    }
}
