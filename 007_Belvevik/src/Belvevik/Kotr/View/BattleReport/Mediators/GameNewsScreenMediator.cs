/*
 * Requests a single LiveOps message for the news screen and relays the reply or any platform error
 * back to it. Handlers are subscribed in the constructor through RegisterEvents and removed in
 * OnDestroy, so OnDestroy must run to stop callbacks reaching a destroyed screen.
 */
using Belvevik.Kotr.Events.Platform;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.View.Mediators;

namespace Belvevik.Kotr.View.BattleReport.Mediators {
	public class GameNewsScreenMediator : BaseMediator {
		private GameNewsScreen _ui;

		public GameNewsScreenMediator(GameNewsScreen ui) {
			_ui = ui;
			RegisterEvents();
		}

		public override void RegisterEvents() {
			base.RegisterEvents();
			LiveOpsEvents.OnSingleMessageReceived += HandleOnMessagesReceived;
			PlatformEvents.OnPlatformError += HandlePlatformError;
		}

		public override void OnDestroy() {
			base.OnDestroy();
			LiveOpsEvents.OnSingleMessageReceived -= HandleOnMessagesReceived;
			PlatformEvents.OnPlatformError -= HandlePlatformError;
		}

		private void HandleOnMessagesReceived( Message message ) {
			_ui.OnMessageReceived( message );
		}

		/// <summary>
		/// Nothing is returned here; the message arrives later through OnSingleMessageReceived,
		/// which forwards it to the screen.
		/// </summary>
		public void GetMessage( string id ) {
			UserAccount userAccount = AccountsService.GetUserAccount();
			MessagesService.GetSingleLiveOpsMessage( userAccount.InstanceAccountId, userAccount.MasterSessionId, Belvevik.Shared.Utility.Locale.L10NUtils.GetCurrentLanguageCode(), id );
		}

		private void HandlePlatformError( KOTRError error ) {
			_ui.OnError( error );
		}
	}
}
