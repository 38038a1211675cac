/*
 * Notification view contract: a caller sets text, icon and type, calls Appear, and can register a
 * parameterless callback for dismissal.
 */
using UnityEngine;

namespace Belvevik
{
    namespace Shared
    {
        namespace UI
        {
            namespace Widget
            {
                namespace API
                {
                    public delegate void NotificationDismissedCallBack();
                    
                    /// <summary>
                    /// Values start at 1, so default(NotificationType), which is 0, matches no
                    /// named member. The explicit numbers keep each value fixed even if members are
                    /// reordered.
                    /// </summary>
                    public enum NotificationType
                    {
                        Social = 1,
                        Battle = 2,
                        Settlement = 3,
                        WorkerRecruitment = 4,
                        TroopRecruitment = 5,
                        Achievement = 6,
                        World = 7,
                        Harvest = 8,
                        Upgrade = 9,
                        ArmyReturned = 10
                    }


                    public interface INotification
                    {
                        void SetText(string text, Color colorTint);

                        void SetIcon(string icon, Color colorTint);

                        void SetType(NotificationType type);

                        void Appear();

                        void SetDismissalCallback(NotificationDismissedCallBack callback);
                    }
                }
            }
        }
    }
}
