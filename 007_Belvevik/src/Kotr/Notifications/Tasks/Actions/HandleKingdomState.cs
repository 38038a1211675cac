/*
 * Action that asks the settlement service to handle the current kingdom state and stays running
 * until the service calls back. The success callback ends the action as succeeded and the failure
 * callback ends it as failed. Both callbacks log the kingdom state at that moment.
 */
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using Belvevik.Lumberjack;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace Kotr.Notifications.Tasks.Actions
{
    [Category("KOTR")]
    [Description("Call SettlementService.HandleState() to progress on the KingdomState")]
    public class HandleKingdomState : ActionTask
    {
        public HandleKingdomState() : base() { }

        protected SettlementService SettlementService
        {
            get
            {
                return KotrContext.Instance == null || KotrContext.Instance.ServerContext == null ? null : KotrContext.Instance.ServerContext.Api.Services.GetService<SettlementService>();
            }
        }

        protected override string OnInit()
        {
            Logger.LogUi(LogLevel.DEBUG, "HandleKingdomState::Init");
            return null;
        }

        protected override void OnExecute()
        {
            // The int result and the error passed to the callbacks are not read; only which
            // callback fires decides the outcome.
            SettlementService.HandleState(new CallbackContainer<int>(
                (item) =>
                {
                    Logger.LogUi(LogLevel.ERROR, "HandleKingdomState::OnKingdomStateChange [SUCCESS] " + SettlementService.GetKingdomState().ToString());
                    EndAction(true);
                },
                (error) =>
                {
                    Logger.LogUi(LogLevel.ERROR, "HandleKingdomState::OnKingdomStateChange [FAILURE] " + SettlementService.GetKingdomState().ToString());
                    EndAction(false);
                }));

        }
    }

}
