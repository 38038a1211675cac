/*
 * Condition that passes only when the user pref stored under the notification id equals 1; 0 or
 * any other value makes it false. DebugSetNotificationStateConditionTask writes these 1 and 0
 * values.
 */
using Belvevik.Kotr.Services;
using Belvevik.Lumberjack;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace Kotr.Notifications.Tasks.Conditions
{
    [Description("Check if a notification is on in the player prefs")]
    [Category("KOTR")]
    public class CheckNotificationStateConditionTask : ConditionTask
    {
        public BBParameter<string> notificationId;

        protected override string OnInit()
        {
            Logger.LogUi(LogLevel.DEBUG, "CheckNotificationStateConditionTask::Init");
            return null;
        }

        protected override bool OnCheck()
        {
            return (UserPrefs.GetInt(notificationId, true) == 1);	// True for never tampered
        }

    }

}
