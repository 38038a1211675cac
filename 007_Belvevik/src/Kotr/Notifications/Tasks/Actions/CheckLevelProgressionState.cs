/*
 * Condition task that passes when the settlement service's current kingdom state equals the state
 * chosen in kingdomState. The service is looked up again on each access and is null while the
 * context or its server context is absent.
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
    [Description("Checks the current LevelProgression/province_up Kingdom State.")]
    public class CheckLevelProgressionState : ConditionTask
    {
        public BBParameter<KingdomState> kingdomState;

        public CheckLevelProgressionState() : base() { }

        protected SettlementService SettlementService
        {
            get
            {
                // Resolved on every read rather than cached, so it always follows the current
                // server context.
                return KotrContext.Instance == null || KotrContext.Instance.ServerContext == null ? null : KotrContext.Instance.ServerContext.Api.Services.GetService<SettlementService>();
            }
        }

        protected override string info
        {
            get
            {
                // Summary text for the task, built from the configured target state.
                return "KingdomState: " + kingdomState.value.ToString();
            }
        }

        protected override string OnInit()
        {
            Logger.LogUi(LogLevel.DEBUG, "CheckLevelProgressionState::Init");
            return null;
        }

        protected override bool OnCheck()
        {
            // Compares the enum values directly, so any other state, NoState included, makes the
            // condition false.
            return SettlementService.GetKingdomState() == kingdomState.value;
        }
    }


}
