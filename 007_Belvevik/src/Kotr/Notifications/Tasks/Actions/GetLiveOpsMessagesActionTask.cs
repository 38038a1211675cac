/*
 * Requests live-ops messages for the current account in the current language, then waits for
 * either the messages-received event or a platform error to end the action. Both handlers are
 * subscribed before the request is sent. Done removes both subscriptions before ending, whichever
 * path fires first. An exception while building or sending the request ends the action as failed.
 */
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Events.Platform;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Service;
using Belvevik.Lumberjack;
using Belvevik.Shared.Utility.Locale;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace Kotr.Notifications.Tasks.Actions
{
	[Category("KOTR")]
	[Description("Get Live Ops News")]
    public class GetLiveOpsMessagesActionTask : ActionTask
    {
        public GetLiveOpsMessagesActionTask() : base() { }

        protected override string OnInit()
        {
            Logger.LogUi(LogLevel.DEBUG, "GetLiveOpsMessagesActionTask::Init");
            return null;
        }

        protected override void OnExecute()
        {
            try
            {
                // Subscribing before the request means a reply raised during GetLiveOpsMessages
                // itself still reaches the handler.
                LiveOpsEvents.OnMessagesReceived += HandleOnMessagesReceived;
                PlatformEvents.OnPlatformError += HandleOnPlatformError;
                var messageService = (MessagesService)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.MESSAGES_SERVICE);
                var accountsService = (AccountsService)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.ACCOUNTS_SERVICE);
                UserAccount account = accountsService.GetUserAccount();
                messageService.GetLiveOpsMessages(account.InstanceAccountId, account.MasterSessionId, L10NUtils.GetCurrentLanguageCode());
            }
            catch (System.Exception e)
            {
                Logger.LogUi(LogLevel.ERROR, string.Format("GetLiveOpsMessagesActionTask::OnExecute(): Failed to request the LiveOps Messages {0}", e.ToString()));
                // Going through Done also removes the handlers that were just added.
                Done(false);
            }
        }

        private void HandleOnPlatformError(KOTRError error)
        {
            Logger.LogUi(LogLevel.ERROR, string.Format("GetLiveOpsMessagesActionTask::HandleOnPlatformError(): Failed to get the LiveOps Messages {0}", error.ToString()));
            // Any platform error raised while subscribed ends this action as failed, not only
            // errors tied to this request.
            Done(false);
        }

        private void HandleOnMessagesReceived(LiveOpsMessages messages)
        {
            Done(true);
        }

        private void Done(bool success)
        {
            // Unsubscribing before EndAction stops later events from reaching this task again.
            LiveOpsEvents.OnMessagesReceived -= HandleOnMessagesReceived;
            PlatformEvents.OnPlatformError -= HandleOnPlatformError;
            EndAction(success);
        }
    }

}
