/*
 * Callback receiving a request URL, response body, headers, errors text and any extra values.
 */
using System.Collections.Generic;

namespace Belvevik.Kotr.Service
{
	public delegate void ResponseHandlerDelegate (string requestUrl, string responseBody, Dictionary<string, string> responseHeaders, string errors, params object[]  values);
}
