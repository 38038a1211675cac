// Stand-in for adjust's AdjustEvent (not the real library): an event token with its callback parameters and revenue.
using System.Collections.Generic;

namespace com.adjust.sdk
{
    public class AdjustEvent
    {
        private readonly Dictionary<string, string> _callbackParameters = new Dictionary<string, string>();

        public AdjustEvent(string eventToken)
        {
            this.eventToken = eventToken;
        }

        public string eventToken { get; private set; }

        public double? revenue { get; private set; }

        public string currency { get; private set; }

        public IDictionary<string, string> callbackParameters
        {
            get { return _callbackParameters; }
        }

        public void addCallbackParameter(string key, string value)
        {
            _callbackParameters[key] = value;
        }

        public void setRevenue(double amount, string currency)
        {
            revenue = amount;
            this.currency = currency;
        }
    }
}
