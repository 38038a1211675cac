namespace Belvevik.Kotr.Model.Platform {
	/// <summary>
	/// One sign-in method linked to a master account: the user name at that source and the source.
	/// </summary>
	public class AuthenticationMethod {
		public string Username { get; private set; }
		public UserAccount.LoginSources Source { get; private set; }

		public AuthenticationMethod(string username, UserAccount.LoginSources source) {
			Username = username;
			Source = source;
		}

		/// <summary>
		/// Only the plain "login" source (user name and password) can be used from any platform.
		/// </summary>
		public virtual bool IsSecureCrossPlatform {
			get {
				return Source == UserAccount.LoginSources.login;
			}
		}
	}
}
