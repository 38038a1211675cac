/*
 * Condition task that compares the settlement level against a configured number, using the chosen
 * CompareMethod through OperationTools. When the settlement service cannot be resolved the level
 * counts as 0, so a "greater than 0" check then fails.
 */
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using Belvevik.Lumberjack;
using NodeCanvas.Framework;
using ParadoxNotion;
using ParadoxNotion.Design;

namespace Kotr.Notifications.Tasks.Actions
{
	[Category("KOTR")]
	[Description("Check the Settlement Level")]
    public class CheckSettlementLevelTask : ConditionTask
    {
        public BBParameter<int> value;
        public CompareMethod checkType;

        protected SettlementService SettlementService
        {
            get
            {
                return KotrContext.Instance == null || KotrContext.Instance.ServerContext == null ? null : KotrContext.Instance.ServerContext.Api.Services.GetService<SettlementService>();
            }
        }
        protected override string info
        {
            get
            {
                // Summary text with the live level (0 without a service), the comparison symbol
                // from OperationTools and the target value.
                return string.Format( "{0} {1} {2}", SettlementService == null ? 0 : SettlementService.GetLevel(), OperationTools.GetCompareString(checkType), value);
            }
        }

        protected override bool OnCheck()
        {
            // The level goes on the left and the target on the right. With level 4, value 5 and a
            // less-than check, the result is true.
            return OperationTools.Compare( SettlementService == null ? 0 : SettlementService.GetLevel(), value.value, checkType);
        }
    }
}
