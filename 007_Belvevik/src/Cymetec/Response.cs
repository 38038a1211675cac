/*
 * Generic reply with a success flag and an error message, serialized by MessagePack member number,
 * and a ToString that formats both for logs.
 */
using Cymetec.Platform.MessagePack;

namespace Cymetec
{
	public class Response
	{
		[MessagePackMember(0)]
		public bool Success { get; set; }
		[MessagePackMember(1)]
		public string ErrorMessage { get; set; }

		public override string ToString()
		{
			return string.Format("[Response: Success={0}, ErrorMessage={1}]", Success, ErrorMessage);
		}
	}
}
