/*
 * Authentication method for clients with no known login source, registered under
 * LoginSources.unknown and never counted as cross-platform.
 */
namespace Belvevik.Kotr.Model.Platform {
	public class UnknownClientAuthenticationMethod : AuthenticationMethod{
		public UnknownClientAuthenticationMethod(string username) : base(username, UserAccount.LoginSources.unknown) {}
		
		
		public override bool IsSecureCrossPlatform {
			get {
				return false;	
			}
		}		
	}
}
