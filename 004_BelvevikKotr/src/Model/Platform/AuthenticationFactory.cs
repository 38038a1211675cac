namespace Belvevik.Kotr.Model.Platform {
	using System;

	/// <summary>
	/// Builds sign-in methods from the platform's "source" strings.
	/// </summary>
	public static class AuthenticationFactory {
		/// <summary>
		/// A source that is not one of UserAccount.LoginSources gives an UnknownClientAuthenticationMethod.
		/// </summary>
		public static AuthenticationMethod CreateNewAuthenticationMethod(string username, string source) {
			UserAccount.LoginSources loginSource;
			if (Enum.TryParse(source, out loginSource) && Enum.IsDefined(typeof(UserAccount.LoginSources), loginSource)) {
				return new AuthenticationMethod(username, loginSource);
			}
			return new UnknownClientAuthenticationMethod(username);
		}
	}
}
