/*
 * Registration reply carrying a success flag, an error message, the device token and an id source,
 * serialized by MessagePack member number. ToString formats all four fields for logs.
 */
using Cymetec.Platform.MessagePack;

namespace Cymetec
{
	public class RegisterResponse
	{
		[MessagePackMember(0)]
		public bool Success { get; set; }
		[MessagePackMember(1)]
		public string ErrorMessage { get; set; }
		[MessagePackMember(2)]
		public string DeviceToken { get; set; }
		[MessagePackMember(3)]
		public string IdSource { get; set; }
		
		public override string ToString()
		{
			return string.Format("[RegisterResponse: Success={0}, ErrorMessage={1}, DeviceToken={2}, IdSource={3}]", Success, ErrorMessage, DeviceToken, IdSource);
		}
	}
}
