namespace Belvevik.Kotr.ClientData {
	/// <summary>
	/// Client-side data services kept by ClientSingleton.
	/// </summary>
	public class GameController {
		public AccountService AccountService { get; private set; }

		public GameController() {
			AccountService = new AccountService();
		}
	}
}
