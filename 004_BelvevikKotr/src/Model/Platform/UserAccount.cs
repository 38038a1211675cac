/*
 * Holds the login and session state of one user account, along with checks over its authentication
 * methods. The Set…Credentials methods fill the same fields for a chosen login source, and
 * ResetAccountData returns them to their initial values. The cross-platform properties scan
 * AuthenticationMethods in list order. String fields start as empty strings rather than null, and
 * AquisitionPartnerID starts at -1.
 */
namespace Belvevik.Kotr.Model.Platform {
	using System;
	using System.Collections.Generic;
		
	public class UserAccount {
		public List<string> TOSUrls {get; set;}
		
		
		public string MasterId = string.Empty;
		public string MasterSessionId = string.Empty;
		public int InstanceId = 0;
		public string InstanceAccountId = string.Empty;
		public string GameSessionId = string.Empty;

		public string EMail = string.Empty;
		public string UserName = string.Empty;
		public string Password = string.Empty;
		public string PushDeviceToken = string.Empty;
		public string LoginSource = string.Empty;
		public string SourceChannel = string.Empty;
		public int AquisitionPartnerID = -1;
		public string AquisitionPartnerTrackingID = string.Empty;
		public string ExtraUserName = string.Empty;
		public ClientPlatform LoginClientPlatform = ClientPlatform.DesktopBrowser;
		public string AuthDevice = string.Empty;
		
		public string AdHocId = string.Empty;
		public string AdHocPassword = string.Empty;
		/// <summary>
		/// May be null until it is assigned; the properties below treat null the same as an empty
		/// list.
		/// </summary>
		public List<AuthenticationMethod> AuthenticationMethods {get; set;}
		
		/// <summary>
		/// LoginSource stores the member name produced by ToString, such as game_center.
		/// </summary>
		public enum LoginSources {
			apple, //ios, mobile
			game_center, //ios, mobile
			google_plus, //android, mobile
			android, //android
			windows,
			login,
			unknown
		}

		/// <summary>
		/// The explicit numbers fix each platform's integer value.
		/// </summary>
		public enum ClientPlatform {
			DesktopBrowser = 0,
			iOS = 1,
			GooglePlay = 2,
			Amazon = 3,
			WindowsUniversal = 4,
			WindowsStoreApp = 5,
			WP8 = 6,
			Facebook = 7,
			OSX = 8,
			Unkown = 9,
		};
		
		
		
		/// <summary>
		/// True as soon as any method reports IsSecureCrossPlatform; false for a null or empty
		/// list.
		/// </summary>
		public bool IsSecuredCrossPlatform {
			get {
				if(AuthenticationMethods != null) {
					for(int i = 0; i < AuthenticationMethods.Count; ++i) {
						if(AuthenticationMethods[i].IsSecureCrossPlatform) {
							return true;
						}
					}
					return false;
				}
				return false;
			}
		}
		
		/// <summary>
		/// Returns the Username of the first method in list order whose IsSecureCrossPlatform is
		/// true, or null if there is none.
		/// </summary>
		public string FirstCrossPlatformUsername {
			get {
				if(AuthenticationMethods != null) {
					for(int i = 0; i < AuthenticationMethods.Count; ++i) {
						if(AuthenticationMethods[i].IsSecureCrossPlatform) {
							return AuthenticationMethods[i].Username;
						}
					}
					return null;
				}
				return null;
			}
		}

		
		/// <summary>
		/// Restores the same values as the field initializers; TOSUrls is left as it is.
		/// </summary>
		public void ResetAccountData() {
			this.MasterId = string.Empty;
			this.MasterSessionId = string.Empty;
			this.InstanceId = 0;
			this.InstanceAccountId = string.Empty;
			this.GameSessionId = string.Empty;

			this.EMail = string.Empty;
			this.UserName = string.Empty;
			this.Password = string.Empty;
			this.PushDeviceToken = string.Empty;
			this.LoginSource = string.Empty;
			this.SourceChannel = string.Empty;
			this.AquisitionPartnerID = -1;
			this.AquisitionPartnerTrackingID = string.Empty;
			this.ExtraUserName = string.Empty;
			this.LoginClientPlatform = ClientPlatform.DesktopBrowser;
			this.AuthDevice = string.Empty;
			
			this.AdHocId = string.Empty;
			this.AdHocPassword = string.Empty;
			// The list is cleared in place rather than replaced, so every other holder of the same
			// list sees it emptied.
			if(null != this.AuthenticationMethods) {
				this.AuthenticationMethods.Clear();	
			}
		}
		
			
		/// <summary>
		/// Stores the kingdom name as UserName and the game center id as ExtraUserName.
		/// </summary>
		public void SetGameCenterCredentials(string GameCenterID, int instanceID, string kingdomName, string aquisitionPartnerName, string publishChannel, int aquisitionPartnerID, string generatedPassword, ClientPlatform clientPlatform, bool generateAdHoc) {
			this.ExtraUserName = GameCenterID;
			this.InstanceId = instanceID;
			this.UserName = kingdomName;
			// Partner partnerA and channel store give SourceChannel partnerA_store.
			this.SourceChannel = aquisitionPartnerName + "_" + publishChannel;							
			this.AquisitionPartnerID = aquisitionPartnerID;
			this.Password = generatedPassword;
			this.LoginSource = LoginSources.game_center.ToString() ;
			this.LoginClientPlatform = clientPlatform;
			
			// Without generateAdHoc, AuthDevice keeps whatever value it already had.
			if(generateAdHoc) {
				this.AuthDevice = "apple";
			}
		}
		
		/// <summary>
		/// Sets the same fields as the game center variant, with login source google_plus and
		/// device android.
		/// </summary>
		public void SetGooglePlusCredentials(string GooglePlusID, int instanceID, string kingdomName, string aquisitionPartnerName, string publishChannel, int aquisitionPartnerID, string generatedPassword, ClientPlatform clientPlatform, bool generateAdHoc) {
			this.ExtraUserName = GooglePlusID;
			this.InstanceId = instanceID;
			this.UserName = kingdomName;
			this.SourceChannel = aquisitionPartnerName + "_" + publishChannel;							
			this.AquisitionPartnerID = aquisitionPartnerID;
			this.Password = generatedPassword;
			this.LoginSource = LoginSources.google_plus.ToString();
			this.LoginClientPlatform = clientPlatform;
			
			if(generateAdHoc) {
				this.AuthDevice = "android";
			}
		}
		
		public void SetGenericCredentialsForMobile(string uniqueID, int instanceID, string kingdomName, string aquisitionPartnerName, string publishChannel, int aquisitionPartnerID, string generatedPassword, ClientPlatform clientPlatform, LoginSources loginSource, bool generateAdHoc) {
			this.ExtraUserName = uniqueID;
			this.InstanceId = instanceID;
			this.UserName = kingdomName;
			this.SourceChannel = aquisitionPartnerName + "_" + publishChannel;							
			this.AquisitionPartnerID = aquisitionPartnerID;
			this.Password = generatedPassword;
			// The login source comes from the argument instead of being fixed.
			this.LoginSource = loginSource.ToString();
			this.LoginClientPlatform = clientPlatform;

			if(generateAdHoc) {
				// Only GooglePlay, iOS and the three Windows platforms set AuthDevice; any other
				// platform leaves it unchanged.
				if(this.LoginClientPlatform == ClientPlatform.GooglePlay) {
					this.AuthDevice = "android";
				}else if(this.LoginClientPlatform == ClientPlatform.iOS) {
					this.AuthDevice = "apple";
				}else if(this.LoginClientPlatform == ClientPlatform.WP8 || this.LoginClientPlatform == ClientPlatform.WindowsStoreApp || this.LoginClientPlatform == ClientPlatform.WindowsUniversal) {
					this.AuthDevice = "windows";
				}
			}
		}

		public void SetAuthenticationMethods(List<AuthenticationMethod> methods) {
			// Stores the list reference itself, so later changes to the caller's list show here,
			// and ResetAccountData clears the caller's list.
			this.AuthenticationMethods = methods;
		}

		public Boolean IsLoginMethodCrossplatform() {
			// True only when LoginSource is exactly login; the empty source left after a reset
			// gives false.
			return this.LoginSource.Equals(LoginSources.login.ToString());
		}
	}
}
