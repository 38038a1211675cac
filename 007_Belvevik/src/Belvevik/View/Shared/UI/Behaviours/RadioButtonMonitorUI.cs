/*
 * Keeps a radio button's checked state in step with the panel its CreateUIOnClick opens, looked up
 * by prefab name in the UI state manager's stack. Awake wires the click handler and records the
 * starting check. Each frame, Update rechecks the button while the panel is in the stack, or on
 * the first frame it is found after a click. It unchecks the button when the panel leaves, then
 * stores the result for the next frame.
 */
using UnityEngine;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client;
using Belvevik.Kotr.Services;
using Belvevik.View.Shared.UI.Behaviours;

namespace Belvevik.View.Shared.UI.Behaviours
{
	[RequireComponent(typeof(RadioButton))]
	[RequireComponent(typeof(CreateUIOnClick))]
	public class RadioButtonMonitorUI : MonoBehaviour
	{
		private IUIStateManager _stateManager;
		private CreateUIOnClick _createUI;
		private RadioButton _button;
		private bool _wasChecked;
		private bool _panelOpened;
		
		void Awake()
		{
			_stateManager = ClientSingleton.Instance.UIStateManager;
			_createUI = gameObject.GetComponent<CreateUIOnClick> ();
			_button = gameObject.GetComponent<RadioButton> ();

			// Removing before adding keeps the handler from being subscribed twice if Awake runs
			// again on the same object.
			UIEventListener.Get( gameObject ).onClick -= OnClickButton;
			UIEventListener.Get( gameObject ).onClick += OnClickButton;

			_wasChecked = _button.isChecked;
		}

		void OnClickButton(GameObject go)
		{
			// A click on an unchecked button clears _panelOpened, so the next Update that finds
			// the panel treats it as freshly opened and checks the button.
			if( !_wasChecked )
			{
				_panelOpened = false;
				_wasChecked = true;
			}
		}

		void Update()
		{
			if (_createUI != null) 
			{
				
				GameObject ui = _stateManager.GetFromStack(_createUI._prefabName);
				if (ui != null) 
				{
					UIController controller = ui.GetComponent<UIController>();
					if (_stateManager.IsInStack(controller) || !_panelOpened)
					{
						_button.isChecked = true;
						_panelOpened = true;
					} 
					else 
					{
						_button.isChecked = false;
						_panelOpened = false;
					}
				}
				else if (_wasChecked && _panelOpened)
				{
					_button.isChecked = false;
				}
			}

			_wasChecked = _button.isChecked;
		}
	}
}
