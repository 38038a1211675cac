/*
 * Holds the settings a UI controller is shown with: parent, anchor, priority, UI type, background
 * and animation flags, notification UIDs and show arguments. The constructors start from fixed
 * defaults, copy another instance, wrap one notification UID, or read the current settings off a
 * live UIController. UIController.OverridePrefabSettings later writes most of these back onto a
 * controller, leaving out Parent and Arguments.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belvevik.StateManager.Client {
    public class ControllerData {
        /// <summary>
        /// Defaults describe a centered, medium-priority panel with every flag on except
        /// IgnoreBackButton; the list starts empty rather than null so callers can add to it
        /// directly.
        /// </summary>
        public ControllerData() {
            NotificationUIDList = new List<string>();
            Parent = null;
            Anchor = SceneAnchor.CENTER;
            Arguments = null;
            Priority = UIPopupPriority.MEDIUM;
            AutoCacheAfterHide = true;
            TypeOfUI = UITypes.PANEL;
            HasBgCollider = true;
            CloseOnBgClick = true;
            Animated = true;
            AutoAckNotifications = true;
            IgnoreBackButton = false;
        }

        /// <summary>
        /// Copies field by field, so the copy shares the source's NotificationUIDList and Arguments
        /// array; adding a UID through either instance changes both.
        /// </summary>
        public ControllerData(ControllerData data) {
            NotificationUIDList = data.NotificationUIDList;
            Parent = data.Parent;
            Anchor = data.Anchor;
            Arguments = data.Arguments;
            Priority = data.Priority;
            AutoCacheAfterHide = data.AutoCacheAfterHide;
            TypeOfUI = data.TypeOfUI;
            HasBgCollider = data.HasBgCollider;
            CloseOnBgClick = data.CloseOnBgClick;
            Animated = data.Animated;
            AutoAckNotifications = data.AutoAckNotifications;
            IgnoreBackButton = data.IgnoreBackButton;
        }

        /// <summary>
        /// Runs the default constructor first, then swaps in a one-item list, so passing "n1" gives
        /// NotificationUIDList = ["n1"] with all other settings at their defaults.
        /// </summary>
        public ControllerData(string notificationUID)
            : this() {
            NotificationUIDList = new List<string>();
            NotificationUIDList.Add(notificationUID);
        }

        /// <summary>
        /// Takes the controller's current settings but not its notification UIDs or any arguments:
        /// the list starts empty and Arguments is null.
        /// </summary>
        public ControllerData(UIController controller) {
            NotificationUIDList = new List<string>();
            Parent = controller.Parent;
            Anchor = controller.Anchor;
            Arguments = null;
            Priority = controller.Priority;
            AutoCacheAfterHide = controller.AutoCacheAfterHide;
            TypeOfUI = controller.TypeOfUI;
            HasBgCollider = controller.HasBgCollider;
            CloseOnBgClick = controller.CloseOnBgClick;
            Animated = controller.Animated;
            AutoAckNotifications = controller.AutoAckNotifications;
            IgnoreBackButton = controller.IgnoreBackButton;
        }

        public List<string> NotificationUIDList { get; set; }
        public GameObject Parent { get; set; }
        public SceneAnchor Anchor { get; set; }
        public object[] Arguments { get; set; }
        public UIPopupPriority Priority { get; set; }
        public bool AutoCacheAfterHide { get; set; }
        public UITypes TypeOfUI { get; set; }
        public bool HasBgCollider { get; set; }
        public bool CloseOnBgClick { get; set; }
        public bool Animated { get; set; }
        public bool AutoAckNotifications { get; set; }
        public bool IgnoreBackButton { get; set; }
    }
}
