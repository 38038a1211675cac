/*
 * Listens on the static GameEvents while its login screen is alive: an outdated-client event loads
 * the "pleaseupdate" scene, and leaving maintenance mode triggers a client reload. Handlers are
 * added in the constructor and removed in OnDestroy.
 */
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.View.Shared.Mediators;
using Belvevik.Kotr.Services;

namespace Belvevik.Kotr.View.LoginSequence.Mediators
{
public class MaintenanceModeMediator: ErrorHandlingMediator
{
    public MaintenanceModeMediator() : base()
    {
        // The constructor subscribes straight away, so events can arrive as soon as the mediator
        // exists.
        RegisterEvents();
    }

    public override void RegisterEvents()
    {
        base.RegisterEvents();

        GameEvents.OnMaintenanceModeExited += HandleOnMaintenanceModeExited;
        GameEvents.OnOutdatedClient += HandleOnOutdatedClient;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        // GameEvents is static, so these handlers must be removed here or the events would keep
        // calling this mediator after its screen is destroyed.
        GameEvents.OnMaintenanceModeExited -= HandleOnMaintenanceModeExited;
        GameEvents.OnOutdatedClient -= HandleOnOutdatedClient;
    }

    private void HandleOnOutdatedClient()
    {
        ClientSingleton.Instance.TransitionManager.LoadScene("pleaseupdate" );
    }

    private void HandleOnMaintenanceModeExited()
    {
		ClientSingletonEvents.TriggerReloadEvent(); 
    }
}
}
