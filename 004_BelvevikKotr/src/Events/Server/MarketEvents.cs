/*
 * Two parameterless market signals, for resource and silver purchases, follow the same pattern as
 * the other event classes: public events that ignore duplicate subscription, internal triggers,
 * and private fields primed with no-op lambdas.
 */
namespace Belvevik.Kotr.Events.Server
{
    /// <summary>
    /// Events related to the market.
    /// </summary>
    public class MarketEvents
    {
        public static event GameEvents.VoidEvent OnResourcesBought
        {
            add
            {
                ResourcesBoughtDelegate -= value;
                ResourcesBoughtDelegate += value;
            }

            remove
            {
                ResourcesBoughtDelegate -= value;
            }
        }

        public static event GameEvents.VoidEvent OnSilverBought
        {
            add
            {
                SilverBoughtDelegate -= value;
                SilverBoughtDelegate += value;
            }

            remove
            {
                SilverBoughtDelegate -= value;
            }
        }

        /// <summary>
        /// Returns only after every resources-bought handler has run. An exception thrown by a
        /// handler propagates to the caller.
        /// </summary>
        internal static void TriggerResourcesBought()
        {
            ResourcesBoughtDelegate();
        }

        internal static void TriggerSilverBought()
        {
            SilverBoughtDelegate();
        }

        private static GameEvents.VoidEvent ResourcesBoughtDelegate = () => { };

        private static GameEvents.VoidEvent SilverBoughtDelegate = () => { };
    }
}
