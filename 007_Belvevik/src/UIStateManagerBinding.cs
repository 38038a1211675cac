/*
 * Exposes UI state manager readings as properties and binds them by name into the NodeCanvas
 * blackboard on the same GameObject, so behaviour trees can read the overlay count and the topmost
 * panel id. SetupBBBindings runs the lazy setup itself, so it works even if called before Awake.
 */
using Belvevik.StateManager.API;
using Belvevik.Kotr.Services;
using UnityEngine;

[RequireComponent(typeof(NodeCanvas.Framework.Blackboard))]
public class UIStateManagerBinding : MonoBehaviour {
	private IUIStateManager _stateManager;
	private NodeCanvas.Framework.Blackboard _bb;

	public int UIStackCount { get { return _stateManager.GetUIOverlayCount(); } }
	public string UITopmostResourceId { get { return _stateManager.GetPanelIdOnTop(); } }
	/// <summary>
	/// Fixed at false; it does not consult the state manager.
	/// </summary>
	public bool UIIsProcessingNotification { get { return false; } }

	private void Awake() {
		SetupIfRequired();
	}

	/// <summary>
	/// Safe to repeat, since it fills only missing references. The state manager stays null until a
	/// call finds ClientSingleton.Instance set.
	/// </summary>
	private void SetupIfRequired() {
		if (_bb == null) {
			_bb = gameObject.GetComponent<NodeCanvas.Framework.Blackboard>();
		}
		if (_stateManager == null && (Belvevik.Kotr.Services.ClientSingleton.Instance != null)) {
			_stateManager = Belvevik.Kotr.Services.ClientSingleton.Instance.UIStateManager;
		}
	}

	public void SetupBBBindings() {
		SetupIfRequired();

		// The strings must match the property names above exactly, since the binding is made by
		// name on this type.
		NotificationsBlackboardSetup.BindToProperty<int>(_bb, "UIStackCount", typeof(UIStateManagerBinding), gameObject);
		NotificationsBlackboardSetup.BindToProperty<string>(_bb, "UITopmostResourceId", typeof(UIStateManagerBinding), gameObject);
		NotificationsBlackboardSetup.BindToProperty<bool>(_bb, "UIIsProcessingNotification", typeof(UIStateManagerBinding), gameObject);
	}
}
