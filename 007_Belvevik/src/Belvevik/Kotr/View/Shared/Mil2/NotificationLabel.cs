/*
 * Displays a notification count badge that has two sprite variants. One sprite is for unread items
 * and the other is for the normal state. The Type setter picks the colours of both sprites, and
 * SetCount decides which sprite is visible and what number the label shows.
 */
using UnityEngine;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.Utility;

namespace Belvevik.Kotr.View.Shared.Mil2 {

    public class NotificationLabel : MonoBehaviour {

        public enum LabelType {
            Normal = 0,
            Unread = 1
        }

        public UISprite _unreadSprite;
        public UISprite _normalSprite;
        public UILabel _label;

        private LabelType _type;
        public LabelType Type {
            get {
                return _type;
            }
            // Normal gives both sprites the red sprite; Unread gives green and grey. Any other
            // value only stores the field.
            set {
                _type = value;
                if (_type == LabelType.Normal) {
                    Utilities.ChangeSprite(_unreadSprite, "notification_red");
                    Utilities.ChangeSprite(_normalSprite, "notification_red");
                }
                else if (_type == LabelType.Unread) {
                    Utilities.ChangeSprite(_unreadSprite, "notification_green");
                    Utilities.ChangeSprite(_normalSprite, "notification_grey");
                }
            }
        }

        /// <summary>
        /// The label always shows totalCount, not unreadCount, so SetCount(0, 3) shows the unread
        /// sprite with the label built from 0. When both counts are zero or negative, the two
        /// sprites and the label are all hidden.
        /// </summary>
        public void SetCount(int totalCount, int unreadCount) {
            bool show = totalCount > 0 || unreadCount > 0;
            _unreadSprite.gameObject.SetActive(show && unreadCount > 0);
            _normalSprite.gameObject.SetActive(show && unreadCount == 0);
            _label.text = L10NUtils.LocalizeNumber(totalCount);
            _label.gameObject.SetActive(show);
        }

        /// <summary>
        /// Same as SetCount(totalCount, 0), so the unread sprite stays hidden.
        /// </summary>
        public void SetCount(int totalCount) {
            SetCount(totalCount, 0);
        }

    }
}
