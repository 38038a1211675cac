/*
 * Record of one failed request: the error, the request and the UTC time at which ErrorHandler
 * logged it, with a readable ToString.
 */
using System;
using Belvevik.Server.Api;
using Belvevik.Server.Network;

namespace Belvevik.Server.State
{
	public class ErrorDescriptor
	{
		public ErrorDescriptor ()
		{
		}

		internal GSError Error { get; set; }
		internal HttpRequest Request { get; set; }
		internal DateTime Timestamp { get; set; }

		public override string ToString ()
		{
            return string.Format("[ErrorDescriptor: Error={0}, Request={1}, Timestamp={2}]", Error, Request, Timestamp);
		}
	}
}
