/*
 * Registration request body: a string map serialized as MessagePack member 0.
 */
using System.Collections.Generic;
using Cymetec.Platform.MessagePack;

namespace Cymetec
{
	public class RegisterRequest
	{
		[MessagePackMember(0)]
		public Dictionary<string, string> RegistrationProperties { get; set; }
	}
}
