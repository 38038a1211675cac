/*
 * Opens or closes the UI screen named by _prefabName when this object is clicked, through the
 * shared UI state manager. Awake caches the manager and attaches OnClickButton, which starts
 * ShowUICoroutine; subclasses override OnClickButton to decide whether that start happens. The
 * coroutine hides a screen already on the stack when _toggle is set. Otherwise it raises the
 * spinner event, waits 0.04 seconds, instantiates the screen anchored or under _target, and shows
 * it.
 */
using UnityEngine;
using Utilities = Belvevik.Shared.Utility.Utilities;
using L10NUtils = Belvevik.Shared.Utility.Locale.L10NUtils;
using Belvevik.Lumberjack;
using System.Collections;

namespace Belvevik.View.Shared.UI.Behaviours
{
    /// <summary>
    /// Handles instantiation and display of UI screens or screen elements.
    /// </summary>
    [RequireComponent(typeof(UIEventListener))]
    public class CreateUIOnClick : MonoBehaviour
    {
        public GameObject _target;
        protected Belvevik.StateManager.API.IUIStateManager _stateManager;
        protected Belvevik.StateManager.Client.UIController _controller;
        public string _prefabName = string.Empty;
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

		protected virtual void OnClickButton(GameObject go)
		{
			StartCoroutine(ShowUICoroutine());
		}
		
		/// <summary>
		/// Runs as a coroutine so that a delay can sit between raising the spinner event and
		/// instantiating the screen.
		/// </summary>
		protected IEnumerator ShowUICoroutine()
		{ 
			if (UIGameObject == null)
			{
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
				Belvevik.StateManager.Client.Events.UIStateManagerEvents.TriggerOnSpinnerShown();
				yield return new WaitForSeconds(0.04f);
				
				if (_useAnchor)
				{
					UIGameObject = _stateManager.InstantiateUI(_prefabName);
				}
				else
				{
					UIGameObject = _stateManager.InstantiateUI(_prefabName, _target);
				}
				
				// Ends the coroutine without showing anything when instantiation returns null.
				if (UIGameObject == null)
					yield break;
				
				_stateManager.ShowUI( UIGameObject );
			}
		}
    }
}
