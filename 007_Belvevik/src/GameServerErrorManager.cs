/*
 * Creates an error-handling mediator on Start and registers its events.
 */
using UnityEngine;
using Belvevik.Shared.UI;
using Belvevik.Kotr.View.Shared.Mediators;

public class GameServerErrorManager : MediatedUi 
{
	void Start () 
    {
		_mediator = new ErrorHandlingMediator();
        _mediator.RegisterEvents();
	}
	
}
