/*
 * Feeds the news list view from MessagesService's cached LiveOps messages and drives its loading
 * flag. RefreshLiveOpsMessagesIfNeeded starts a fetch only when the cache is empty or due; the
 * reply event then clears Loading and redraws the list, and a platform error clears Loading and
 * logs. Subscriptions are added in the constructor and removed in OnDestroy.
 */
using Belvevik.Kotr.Events.Platform;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Lumberjack;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Shared.Utility.Locale;

namespace Belvevik.Kotr.View.BattleReport.Mediators
{
	public class GameNewsViewMediator : BaseMediator
	{
		private GameNewsView _ui;

		public GameNewsViewMediator(GameNewsView ui)
		{
			_ui = ui;

			RegisterEvents();
		}

		public override void RegisterEvents()
		{

			base.RegisterEvents();
			LiveOpsEvents.OnMessagesReceived += HandleOnMessagesReceived;
			PlatformEvents.OnPlatformError += HandleOnPlatformError;
		}
	

		public override void OnDestroy()
		{
			base.OnDestroy();

			LiveOpsEvents.OnMessagesReceived -= HandleOnMessagesReceived;
			PlatformEvents.OnPlatformError -= HandleOnPlatformError;
		}

		private void HandleOnPlatformError(KOTRError error)
		{
            // The error is not matched to any request, so every OnPlatformError raised while
            // subscribed ends the loading state.
            Logger.LogUi(LogLevel.ERROR, string.Format("Failed to get LiveOps News: (Code:{0}, Message:{1})", error.Code, error.Message));
			_ui.Loading = false;
		}

		private void HandleOnMessagesReceived(LiveOpsMessages messages)
		{
			_ui.Loading = false;
			_ui.SetNewsReportsUI(MessagesService.GetMessages());
		}

		public void UpdateGameNews()
		{
			// Redraws from the cache without fetching; GetMessages may return null before the
			// first fetch completes.
			_ui.SetNewsReportsUI(MessagesService.GetMessages());
		}

		/// <summary>
		/// Fetches when nothing is cached yet or TimeForRefresh is set. Loading stays true until
		/// OnMessagesReceived or OnPlatformError fires.
		/// </summary>
		public void RefreshLiveOpsMessagesIfNeeded()
		{
			LiveOpsMessages messages = MessagesService.GetMessages();
			if(messages == null || messages.TimeForRefresh)
			{
				if (messages == null)
				{
                    Logger.LogUi(LogLevel.DEBUG, "Getting LiveOps News for 1st time");
				}
				else
				{
                    // TimeSinceLastUpdate is divided by 1000 for the log, e.g. 90000 shows as 90
                    // seconds.
                    Logger.LogUi(LogLevel.DEBUG, string.Format("Refreshing LiveOps News as it has been {0} seconds since last GET", messages.TimeSinceLastUpdate / 1000));
				}

				_ui.Loading = true;
				MessagesService.GetLiveOpsMessages(AccountsService.GetUserAccount().InstanceAccountId, AccountsService.GetUserAccount().MasterSessionId, L10NUtils.GetCurrentLanguageCode());
			}
			else
			{
				Logger.LogUi(LogLevel.DEBUG, "LiveOps News is currently FRESH - not doing a GET");
				
				// No GET needed at this time
			}
		}
	}
}
