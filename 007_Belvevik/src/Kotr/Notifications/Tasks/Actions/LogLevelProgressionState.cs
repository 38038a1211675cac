/*
 * Action that writes the current kingdom state and an optional extra text to the console, then
 * ends successfully in the same call. The settlement service is resolved from the server context
 * on each access.
 */
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using Belvevik.Lumberjack;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using Logger = Belvevik.Lumberjack.Logger;

namespace Kotr.Notifications.Tasks.Actions
{
    [Category("KOTR")]
    [Description("Log LevelProgression state while a province_up is in progress")]
    public class LogLevelProgressionState : ActionTask
    {
        public BBParameter<string> logExtraInfo;

        public LogLevelProgressionState() : base() { }

        protected SettlementService SettlementService
        {
            get
            {
                return KotrContext.Instance == null || KotrContext.Instance.ServerContext == null ? null : KotrContext.Instance.ServerContext.Api.Services.GetService<SettlementService>();
            }
        }

        protected override string OnInit()
        {
            Logger.LogUi(LogLevel.DEBUG, "LogLevelProgressionState::Init");
            return null;
        }
        
        protected override void OnExecute()
        { 
            // Goes to Unity's Debug.Log rather than the Lumberjack logger used in OnInit.
            Debug.Log(string.Format("LogLevelProgressionState: STATE={0} ExtraInfo={1}", SettlementService.GetKingdomState().ToString(), logExtraInfo.value));

            EndAction(true);

        }

    }


}
