/*
 * Counts requests and errors by type, and keeps a fixed-size window of recent pass or fail results
 * to compute a recent error percentage. LogRequest is the only writer: it bumps the totals, then
 * pushes the outcome into the window.
 */
using System.Collections.Generic;

namespace Belvevik.Server.State
{
    public class StatsManager
    {
        private Queue<bool> _requestAnalysisBuffer;
        private int _requestAnalysisBufferSize;

        public StatsManager(int requestAnalysisBufferSize)
        {
            RequestCount = 0;
            NetworkErrorCount = 0;
            ServerErrorCount = 0;
            _requestAnalysisBufferSize = requestAnalysisBufferSize;
            // The size argument only presizes the queue; the limit itself is kept by
            // UpdateRequestStatusBuffer.
            _requestAnalysisBuffer = new Queue<bool>(_requestAnalysisBufferSize);
        }

        public int RequestCount { get; private set; }
        public int NetworkErrorCount { get; private set; }
        public int ServerErrorCount { get; private set; }

        public int RecentErrorPercentage 
        { 
            get 
            {
                int numRequests = _requestAnalysisBuffer.Count;
                int errors = 0;
                foreach (bool passed in _requestAnalysisBuffer)
                {
                    if (!passed)
                    {
                        errors++;
                    }
                }

                if (numRequests > 0)
                {
                    // Truncates: 3 failures among 8 recent requests give 37.5, returned as 37, and
                    // an empty window gives 0.
                    return (int)(((float)errors / numRequests) * 100);
                }

                return 0;
            }
        }

        public void LogRequest(Api.GSError error)
        {
            ++RequestCount;
            if (error != null)
            {
                switch (error.Type)
                {
                    case Api.GSError.ErrorType.NETWORK:
                        ++NetworkErrorCount;
                        break;
                    case Api.GSError.ErrorType.SERVER:
                        ++ServerErrorCount;
                        break;
                    // Errors of other types raise neither counter but still count as failures in
                    // the window.
                    default:
                        break;
                }
            }

            UpdateRequestStatusBuffer(error == null);
        }

        private void UpdateRequestStatusBuffer(bool requestSuccessful)
        {
            _requestAnalysisBuffer.Enqueue(requestSuccessful);
            // Drops the oldest outcomes so the window holds at most the configured number.
            while (_requestAnalysisBuffer.Count > _requestAnalysisBufferSize)
            {
                _requestAnalysisBuffer.Dequeue();
            }
        }
    }
}
