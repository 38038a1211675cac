/*
 * Condition that passes when GameNewsView finds at least one unread game news item among the
 * messages currently held by the messages service.
 */
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Service;
using Belvevik.Lumberjack;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace Kotr.Notifications.Tasks.Actions
{

	[Description("Get Live Ops News")]
	[Category("KOTR")]
    public class CheckUnreadLiveOpsMessagesTask : ConditionTask
    {
        public CheckUnreadLiveOpsMessagesTask() : base() { }

        protected override bool OnCheck()
        {
            var messageService = (MessagesService)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.MESSAGES_SERVICE);
            return GameNewsView.AnyUnreadGameNewsItems(messageService.GetMessages());
        }
    }
}
