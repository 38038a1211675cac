/*
 * Base class for outgoing requests. It holds the root URL and path, a fresh GUID Uid per instance
 * and the headers, plus the timeout, retry-wait and retry-count settings that HttpClient reads.
 */
using System;
using System.Collections.Generic;
namespace Belvevik.Server.Network
{
	internal abstract class HttpRequest
	{
		/// <summary>
		/// Enum values are seconds: HttpClient casts them to int for its timeout and its retry
		/// wait.
		/// </summary>
		internal enum RequestTimeoutTolerance {FAST = 15, MED = 20, LONG = 30};
		internal enum RequestRetryTolerance {FAST = 5, MED = 8, LONG = 20};
		internal static readonly int DEFAULT_NUM_RETRIES = 3;
		
		public string Uid { get; private set; }
		internal string ROOT_URL { get; private set; }
		internal string Path { get; private set; }
		internal string URL {
			// Joins with one slash, so root "a" and path "b/c" give "a/b/c".
			get { return ROOT_URL + "/" + Path; }
		}

		internal RequestTimeoutTolerance TimeoutPolicy { get; set; }
		internal RequestRetryTolerance RetryWaitPolicy { get; set; }
		internal int MaxRetries { get; set; }
		public Dictionary<string, string> Headers { get; private set; }
		protected Dictionary<string, string> parameters = new Dictionary<string, string>();

		public HttpRequest (string url, string path)
		{
			Path = path;
			ROOT_URL = url;
            Uid = Guid.NewGuid().ToString();
            Headers = new Dictionary<string, string>();
            MaxRetries = DEFAULT_NUM_RETRIES;
		}

        public override string ToString()
        {
            return string.Format("[HttpRequest: Uid={0}, URL={1}]", Uid, URL);
        }
    }
}
