/*
 * Debug action that stores a notification's on/off flag in user prefs under the notification id,
 * as 1 for on and 0 for off. An empty id fails the action.
 */
using Belvevik.Kotr.Services;
using Belvevik.Lumberjack;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using Belvevik.Kotr.Context;

namespace Kotr.Notifications.Tasks.Actions
{
	[Category("KOTRDebug")]
	[Description("Turn on or off the notification in the player prefs")]
    public class DebugSetNotificationStateConditionTask : ActionTask
	{
		public BBParameter<string> notificationId;
        public BBParameter<bool> enabled;

        protected override string OnInit()
        {
            return null;
        }

		protected override void OnExecute()
		{
            if (string.IsNullOrEmpty(notificationId))
            {
                EndAction(false);
                return;
            }

			int value = enabled.value ? 1 : 0;
            // Writing and saving happen only when the stored value differs, so an unchanged flag
            // causes no Save.
            if (UserPrefs.GetInt(notificationId, true) != value)
            {
                UserPrefs.SetInt(notificationId, enabled.value ? 1 : 0, true);
                UserPrefs.Save();
            }
            EndAction(true);
		}
	}
    
}
