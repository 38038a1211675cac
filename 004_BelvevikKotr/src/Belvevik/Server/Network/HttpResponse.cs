/*
 * Read-only result of one request: the originating request, a status code, a body and headers. The
 * two short constructors set 200 for success, or take the given error code with no headers.
 */
using System.Collections.Generic;

namespace Belvevik.Server.Network
{
	internal class HttpResponse
	{
		internal HttpResponse (HttpRequest request, string responseBody, Dictionary<string, string> headers)
			: this(request, 200, responseBody, headers) {}
		
		internal HttpResponse (HttpRequest request, int errorCode, string errorBody)
			: this(request, errorCode, errorBody, null) {}

		internal HttpResponse (HttpRequest request, int responseCode, string responseBody, Dictionary<string, string> headers)
		{
		    Request = request;
            ResponseCode = responseCode;
			Body = responseBody;
			// Null headers become an empty dictionary, so Headers is never null.
			if (headers != null) {
				Headers = headers;
			} else {
				Headers = new Dictionary<string, string>();
			}
		}
		
		internal HttpRequest Request { get; private set; }
		internal int ResponseCode { get; private set; }
		internal string Body { get; private set; }
		private Dictionary<string, string> Headers { set; get; }
    }
}
