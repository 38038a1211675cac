/*
 * Holds server endpoints: the game endpoint can be read and written, while the account, payment
 * and platform services endpoints can only be set through this class.
 */
namespace Belvevik.Server.Network
{
    public class NetworkConfig
	{
		private string _accountServerEndpoint;
		private string _paymentServerEndpoint;
		private string _platformServicesServerEndpoint;

		public NetworkConfig ()
		{
		}

		public string GameServerEndpoint { get; set; }

		public string AccountServerEndpoint {
			set {
				_accountServerEndpoint = value;
			}
		}

		public string PaymentsServerAddress {
			set {
				_paymentServerEndpoint = value;
			}
		}

		public string PlatformServicesServerAddress {
			set {
				_platformServicesServerEndpoint = value;
			}
		}
	}
}
