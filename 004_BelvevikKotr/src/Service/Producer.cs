/*
 * Wraps a ContinuousProducer district and reads its cap, current count and hourly rate;
 * ProducerService calls Update to re-bind it whenever districts change.
 */
using Belvevik.Kotr.Model;

namespace Belvevik.Kotr.Service
{
    public class Producer
    {
        private float _itemsPerHour;

        internal ContinuousProducer District { get; private set; }

        float ItemsPerHour
        {
            set { _itemsPerHour = value; }
        }

        public Producer()
        {
        }

        public void Update(ContinuousProducer district, float itemsPerHour)
        {
            District = district;
            ItemsPerHour = itemsPerHour;
        }

        public double GetProductionProgress()
        {
            // The integer cap is promoted to double, so 30 items against a cap of 120 gives 0.25.
            return GetTotalProduced() / GetTotalCap();
        }

        public int GetTotalCap()
        {
            return District.ItemCap;
        }

        public int GetItemProductionRate()
        {
            // The cast drops any fractional part, e.g. 12.9 becomes 12.
            return (int)District.ItemsProducedPerHour;
        }

        public double GetProducedItems()
        {
            return District.ItemCount;
        }

        public double GetTotalProduced()
        {
            return GetProducedItems();
        }
    }
}
