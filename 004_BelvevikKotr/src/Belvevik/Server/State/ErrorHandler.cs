/*
 * Keeps the most recent request errors, looked up by request Uid. HandleError stores the error and
 * appends a time-stamped descriptor to a queue. It then trims the queue to the capacity and drops
 * each evicted request's error from the lookup.
 */
using System.Collections.Generic;

using Belvevik.Server.Api;
using Belvevik.Server.Network;
using Belvevik.Server.System;

namespace Belvevik.Server.State
{
    public class ErrorHandler
	{
		private IDateTimeFactory _datetimeFactory;
        private int _maxCapacity = 0;
		
		public ErrorHandler(int maxCapacity, IDateTimeFactory datetimeFactory)
		{
			_datetimeFactory = datetimeFactory;
            _maxCapacity = maxCapacity;
			Errors = new Dictionary<string, GSError>();
            ErrorDetails = new Queue<ErrorDescriptor>();
		}

        private Dictionary<string, GSError> Errors { get; set; }
        private Queue<ErrorDescriptor> ErrorDetails { get; set; }

        public GSError FetchError(string requestId)
        {
            if (Errors.ContainsKey(requestId))
            {
                return Errors[requestId];
            }
            return null;
        }

		internal void HandleError(HttpRequest request, GSError error)
		{
			Errors [request.Uid] = error;
            ErrorDetails.Enqueue(new ErrorDescriptor()
            {
                Error = error, 
                Request = request,
                Timestamp = _datetimeFactory.UtcNow
            });
            // Example: with capacity 2, a third error dequeues the first request's entry, and its
            // Uid no longer resolves; capacity 0 keeps nothing.
            while (ErrorDetails.Count > _maxCapacity)
            {
                ErrorDescriptor dequeuedError = ErrorDetails.Dequeue();
                Errors.Remove(dequeuedError.Request.Uid);
            }
        }
	}
}
