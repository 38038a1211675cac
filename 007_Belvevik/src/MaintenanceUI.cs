/*
 * When the object starts, this gives the UI a MaintenanceModeMediator through the inherited
 * _mediator field.
 */
using Belvevik.Kotr.View.LoginSequence.Mediators;
using Belvevik.Shared.UI;
using UnityEngine;

public class MaintenanceUI : MediatedUi {

	// Use this for initialization
	void Start () {
		_mediator = new MaintenanceModeMediator();
	}
}
