/*
 * Toggles a market trade screen from a button click through the shared UI state manager. Awake
 * caches the manager and attaches OnClickButton to this object's UIEventListener. On a click, a
 * screen that is already on the manager's stack is hidden when _toggle is set. Otherwise a new one
 * is instantiated with _marketScreenMode, either anchored or under _target, and then shown.
 * UIGameObject holds the current screen between clicks and is cleared after hiding.
 */
using UnityEngine;
using Belvevik.StateManager.Client.Events;

namespace Belvevik.View.Shared.UI.Behaviours
{
    /// <summary>
    /// Handles instantiation and display of UI screens or screen elements.
    /// </summary>
    [RequireComponent(typeof(UIEventListener))]
    public class CreateMarketUIOnClick : MonoBehaviour
    {
        /// <summary>
        /// Passed to InstantiateUI on every open, together with the fixed prefab name.
        /// </summary>
        [SerializeField]
        private int _marketScreenMode;

        public GameObject _target;
        private Belvevik.StateManager.API.IUIStateManager _stateManager;
        private Belvevik.StateManager.Client.UIController _controller;
        private string _prefabName = "MarketTradeScreen";
        public bool _useAnchor = true;
        public bool _toggle = true;
        public GameObject UIGameObject { get; set; }
        
        protected void Awake()
        {
            UIGameObject = null;
            _stateManager = Belvevik.Kotr.Services.ClientSingleton.Instance.UIStateManager;

			// Make sure you can only call the delegate once. This can happen Awake is called again.
			UIEventListener.Get(gameObject).onClick -= OnClickButton;
			UIEventListener.Get(gameObject).onClick += OnClickButton;
        }

        private void OnClickButton(GameObject go)
        {
            if (UIGameObject == null)
            {
                // When no reference is held, an instance already on the stack under this prefab
                // name is picked up, so a screen opened elsewhere can still be toggled closed.
                UIGameObject = _stateManager.GetFromStack(_prefabName);
            }

            if (UIGameObject != null && _stateManager.IsInStack(UIGameObject.GetComponent<Belvevik.StateManager.Client.UIController>()) && _toggle)
            {   
                if (UIGameObject != null)
                {
                    _stateManager.HideUI( UIGameObject );
                    UIGameObject = null;
                }
            }
            else
            {
                if (_useAnchor)
                {
					UIGameObject = _stateManager.InstantiateUI(_prefabName, _marketScreenMode);
                }
                else
                {
					UIGameObject = _stateManager.InstantiateUI(_prefabName, _target, _marketScreenMode);
                }

                // A failed instantiation leaves UIGameObject null, and nothing is shown.
                if (UIGameObject == null)
                    return;

                _stateManager.ShowUI( UIGameObject );
            }
        }
    }
}
