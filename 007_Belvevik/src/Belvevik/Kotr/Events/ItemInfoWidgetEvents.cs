/*
 * Static hub for item widget input: listeners subscribe through the two events, and the Trigger
 * methods pass a touch flag or a drag delta to every current subscriber. The delegates are static,
 * so subscriptions last until they are removed.
 */
using UnityEngine;

namespace Belvevik.Kotr.Events
{
    internal class ItemInfoWidgetEvents
    {
        public delegate void TouchItemDelegate(bool touch);
        public delegate void ItemDragDelegate(Vector2 drag);

        private static TouchItemDelegate _onTouchItem;
        public static event TouchItemDelegate OnTouchItemDelegate
        {
            add { _onTouchItem += value; }
            remove { _onTouchItem -= value; }
        }

        public static void TriggerOnTouchItem(bool touch)
        {
            // The null check turns a trigger with no subscribers into a no-op.
            if (_onTouchItem != null)
            {
                _onTouchItem(touch);
            }
        }

        private static ItemDragDelegate _onItemDragDelegate;
        public static event ItemDragDelegate OnItemDragDelegate
        {
            add { _onItemDragDelegate += value; }
            remove { _onItemDragDelegate -= value; }
        }

        public static void TriggerOnItemDrag(Vector2 drag)
        {
            if (_onItemDragDelegate != null)
            {
                _onItemDragDelegate(drag);
            }
        }
    }
}
