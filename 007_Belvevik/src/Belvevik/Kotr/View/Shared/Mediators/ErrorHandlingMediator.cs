using System;
using System.Collections;
using System.Collections.Generic;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Services.Tutorial;
using Belvevik.Kotr.Context;
using Belvevik.Lumberjack;
using static Belvevik.Kotr.Model.ServerConfig;
using Belvevik.Server.Api;
using Belvevik.Server.Core.Utils;
using Belvevik.Server.Events;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

namespace Belvevik.Kotr.View.Shared.Mediators
{
    /// <summary>
    /// Routes server request errors to one of several handling paths, keyed by error code and
    /// category, and reacts to network errors by restarting the game.
    /// </summary>
    public class ErrorHandlingMediator : BaseMediator
    {

		TutorialManager _tutorialManager;
#region Error Handling Lists
		/// <summary>
		/// Errors which require a UI cache clear to get back to a working game
		/// </summary>
        private List<ErrorHandlingData> _clearUIErrorHandlers;

		/// <summary>
		/// Errors which require the current scene reloaded when the player hits ok on an error dialog
		/// </summary>
		private List<ErrorHandlingData> _resetSceneErrorHandlers;
		
		/// <summary>
		///  Errors which require the game restarted when the player hits ok on an error dialog
		/// </summary>
		private List<ErrorHandlingData> _resetGameErrorHandlers;

		/// <summary>
		/// Errors which require no handling
		/// </summary>
		private List<ErrorHandlingData> _ignoreGameErrorHandlers;

		/// <summary>
		/// Errors whose dialog text takes the alliance rejoin cooldown and, when the error carries
		/// a timestamp, a countdown.
		/// </summary>
		private List<ErrorHandlingData> _allianceCooldownHandlers;

#endregion

		public ErrorHandlingMediator()
		{
			_clearUIErrorHandlers = new List<ErrorHandlingData>();
			_resetSceneErrorHandlers = new List<ErrorHandlingData>();
			_resetGameErrorHandlers = new List<ErrorHandlingData>();
			_ignoreGameErrorHandlers = new List<ErrorHandlingData>();
			_allianceCooldownHandlers = new List<ErrorHandlingData>();

			// Setup the handlers
			AddClearUIErrorHandlers();
			AddResetSceneErrorHandlers();
			AddResetGameErrorHandlers();
			AddIgnoreGameErrorHandlers();
			AddTimerErrorHandlers();
			// Read once at construction, so the tutorial manager must already exist on the client
			// singleton when this mediator is created.
			_tutorialManager = ClientSingleton.Instance.TutorialManager;
		}

		#region IBaseMediator Overrides
		public override void RegisterEvents()
		{
			base.RegisterEvents();
			CoreEvents.OnGSNetworkError += HandleNetworkError;
            CoreEvents.OnGSRequestrError += HandleErrorResponse;
        }
		#endregion
		private void HandleErrorResponse(GSError err)
        {
			// Until the tutorial is complete every request error shows a dialog and restarts the
			// game after three seconds, whatever the error code or list.
			if(!_tutorialManager.TutorialComplete)
            {
				ResetGameAndShowErrorWithTimeout(err);
				return;
            }

            // Lookups use the value equality of ErrorHandlingData, so a new instance matches a
            // listed entry with the same code and exact-case category.
            ErrorHandlingData data = new ErrorHandlingData(err);
            // Lists are checked in this order and the first match wins; an error on no list gets
            // the plain dialog.
            if (_clearUIErrorHandlers.Contains(data))
                ClearUICacheAndShowError(err);
            else if (_resetSceneErrorHandlers.Contains(data))
                ResetSceneAndShowError(err);
            else if (_resetGameErrorHandlers.Contains(data))
                ResetGameAndShowError(err);
            else if (_ignoreGameErrorHandlers.Contains(data))
                // do nothing here since ignore list is only to capture this process so that the central error handling service doesn't handle the
                // display of the error
                return;
			else if (_allianceCooldownHandlers.Contains(data))
				ShowAllianceCooldownErrorDialog(err);

            // just show the error
            else ShowErrorDialog(err);
        }

		/// <summary>
		/// Every network error offers only a confirm button that reloads the game; no error code is
		/// checked.
		/// </summary>
		private void HandleNetworkError(GSError error)
        {
			// we will just reset the game on network errors from here on out.
			Logger.LogUi(LogLevel.DEBUG, string.Format("Detected a network error ({0}) so will reload the game", error.Message));
            Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("error_message_title"), L10NUtils.Localize("network_dialog_error"), OnResetGameDialogConfirm);
        }

        private void OnResetGameDialogConfirm(Alert.Action action)
        {
            ResetGame(null);
        }

        private void OnResetSceneDialogConfirm(Alert.Action action)
        {
            ResetScene(null);
        }

        private void ShowErrorDialog(string text, Alert.AlertDismissedCallBack callback = null)
        {
            ShowErrorDialog(L10NUtils.Localize("error_message_title"), text, -1, callback);
        }

        private void ShowErrorDialog(string title, string text, long timeRemaining = -1, Alert.AlertDismissedCallBack callback = null)
        {
            // dialog already showing?
            if (ClientSingleton.Instance.UIStateManager.IsShowing("Dialog"))
                return;

            // A negative time means no countdown; zero or more selects the timer dialog, which
            // gets the remaining milliseconds.
            if (timeRemaining < 0)
            {
                Utilities.ShowAlert(Alert.AlertType.confirmOnly, title, text, callback);
            }
            else
            {
                Utilities.ShowAlert(Alert.AlertType.confirmWithTimer, title, text, callback, timeRemaining);
            }
        }


        // make this private since we should only be showing errors from GSError objects
        private void ShowErrorDialog(GSError error)
        {
            // get title
            string title = GetErrorTitle(error);
            // Keys look like error_message_alliance_11; the category is lower-cased here but not
            // in the list lookup.
            string errorMessageKey = string.Format("error_message_{0}_{1}", error.Category.ToLower(), error.Code);
            
			// get the error message
            string localizedError = L10NUtils.Localize(errorMessageKey);
            // Localize hands back the key itself when no translation exists, which is how a
            // missing entry is detected.
            if (errorMessageKey.Equals(localizedError))
            {
                // message wasn't localized, this is a generic error

                this.ShowErrorDialog(title, string.Format(L10NUtils.Localize("error_message_general"), GetErrorCodeMsg(error)));
                return;
            }
        
            // combine localized error message with error postfix
            string localizedErrorString = string.Format(localizedError, L10NUtils.Localize("error_message_postfix"));

            // show error in dialog that has a ok button
            this.ShowErrorDialog(title, localizedErrorString);
        }

		/// <summary>
		/// Displays a dialog with a timer.  Uses special handling for network timer error being passed in data.
		/// </summary>
		private void ShowTimerErrorDialog(GSError error)
		{
			// get title
			string title = GetErrorTitle(error);
			string errorMessageKey = string.Format("error_message_{0}_{1}", error.Category.ToLower(), error.Code);

			// get the error message
			string localizedError = L10NUtils.Localize(errorMessageKey);


			// if we do not have a timestamp in the data, it's probably a network timeout error, so show a generic ok dialog
			if (!error.Data.HasFieldValue("timestamp"))
			{
				this.ShowErrorDialog(string.Format(L10NUtils.Localize("error_message_general"), GetErrorCodeMsg(error)));
				return;
			}

			// parse timestamp from data and convert to a local date time
			DateTime cooldownEndTime = Utilities.UnixTimestampToDateTime(error.Data["timestamp"].l);

			// add cooldown time 
			cooldownEndTime = cooldownEndTime.Add(TimeSpan.FromSeconds(StaticModel.Config.RejoinAllianceCooldownMinutes * 60));

			// get difference in times
			TimeSpan timeDifference = (cooldownEndTime - DateTimeUtils.LatestServerTime);

			// show error in dialog that has a ok button and the time remaining
			long msDelta = timeDifference.Ticks / TimeSpan.TicksPerMillisecond;

			// A missing translation still shows the generic text, but with the countdown.
			if (errorMessageKey.Equals(localizedError))
			{
				// message wasn't localized, this is a generic error
				this.ShowErrorDialog(title, string.Format(L10NUtils.Localize("error_message_general"), GetErrorCodeMsg(error)), msDelta);
				return;
			}

			this.ShowErrorDialog(title, localizedError, msDelta);
		}

		private void ShowAllianceCooldownErrorDialog(GSError error)
		{
			// get title
			string title = GetErrorTitle(error);
			string errorMessageKey = string.Format("error_message_{0}_{1}", error.Category.ToLower(), error.Code);

			// get the error message
			string localizedError = L10NUtils.Localize(errorMessageKey);

			if (errorMessageKey.Equals(localizedError))
			{
				// message wasn't localized, this is a generic error
				this.ShowErrorDialog(title, string.Format(L10NUtils.Localize("error_message_general"), GetErrorCodeMsg(error)));
				return;
			}

			// The config value is divided by 60 here, so with 1440 it shows 24 (hours), yet below
			// it is treated as minutes.
			int cooldownMinutes = StaticModel.Config.RejoinAllianceCooldownMinutes / 60;
			// A missing timestamp still shows the formatted message, just without a countdown.
			string hourLocalized = string.Format(localizedError, cooldownMinutes);


			// if we do not have a timestamp in the data, there's no cool down, so show a generic ok dialog
			if (!error.Data.HasFieldValue("timestamp"))
			{
				this.ShowErrorDialog(title, hourLocalized);
				return;
			}

			// parse timestamp from data and convert to a local date time
			DateTime cooldownEndTime = Utilities.UnixTimestampToDateTime(error.Data["timestamp"].l);

			// add cooldown time 
			cooldownEndTime = cooldownEndTime.Add(TimeSpan.FromSeconds(StaticModel.Config.RejoinAllianceCooldownMinutes * 60));

			// get difference in times
			TimeSpan timeDifference = (cooldownEndTime - DateTimeUtils.LatestServerTime);

			// show error in dialog that has a ok button and the time remaining
			long msDelta = timeDifference.Ticks / TimeSpan.TicksPerMillisecond;


			// The {0} is left in the text for the timer dialog to fill with the countdown, shown
			// in red below the message.
			this.ShowErrorDialog(title, hourLocalized + Utilities.COLOR_Red + "\n\n{0}", msDelta);
		}

        private string GetErrorTitle(GSError error)
        {
            // Falls back to the shared title when no category and code specific title is
            // translated.
            string errorTitleKey = string.Format("error_title_{0}_{1}", error.Category.ToLower(), error.Code);
            string title = L10NUtils.Localize(errorTitleKey);
            if (errorTitleKey.Equals(title))
            {
                title = L10NUtils.Localize("error_message_title");
            }
            return title;
        }

        private void ResetScene(GSError error)
		{
            
			ClientSingleton.Instance.TransitionManager.ReloadCurrentScene();
            
        }

        private void ResetGame(GSError error)
        {
            // Load Game
            ClientSingleton.Instance.TransitionManager.LoadScene("dynamicloading", true);
        }

        private void ClearUICache(GSError error)
        {
			
			ClientSingleton.Instance.ClearUICache();
        }

        private void ClearUICacheAndShowError(GSError error)
        {
            // clear cache
            ClearUICache(error);

            // show error dialog
            KotrContext.Instance.CoroutineStarter.StartCoroutine(DelayedShowErrorDialog(error));
        }

        private IEnumerator DelayedShowErrorDialog(GSError error)
        {
            // One second delay so the dialog appears after the UI cache has been cleared rather
            // than being removed with it.
            yield return new UnityEngine.WaitForSeconds(1);
            ShowErrorDialog(error);
        }

        private string GetErrorCodeMsg(GSError error)
        {
            string msg = error != null ? error.ToString() : string.Empty;
            return msg;
        }

        private void ResetSceneAndShowError(GSError error)
        {
            // check to see if we have a non generic error message to show
            string errorMessageKey = string.Format("error_message_{0}_{1}", error.Category.ToLower(), error.Code);
            string localizedError = L10NUtils.Localize(errorMessageKey);
            if (errorMessageKey.Equals(localizedError))
            {
                // this is a generic error
                localizedError = string.Format(L10NUtils.Localize("error_message_general"), GetErrorCodeMsg(error));
            }
            // show error dialog
            ShowErrorDialog(localizedError, OnResetSceneDialogConfirm);
        }

        private void ResetGameAndShowError(GSError error)
        {
            // check to see if we have a non generic error message to show
            string errorMessageKey = string.Format("error_message_{0}_{1}", error.Category.ToLower(), error.Code);
            string localizedError = L10NUtils.Localize(errorMessageKey);
            if (errorMessageKey.Equals(localizedError))
            {
                // this is a generic error
                localizedError = string.Format(L10NUtils.Localize("error_message_general"), GetErrorCodeMsg(error));
            }
            // show error dialog
            ShowErrorDialog(localizedError, OnResetGameDialogConfirm);
        }

		private void ResetGameAndShowErrorWithTimeout(GSError error)
        {
			// check to see if we have a non generic error message to show
			string errorMessageKey = string.Format("error_message_{0}_{1}", error.Category.ToLower(), error.Code);
			string localizedError = L10NUtils.Localize(errorMessageKey);
			if (errorMessageKey.Equals(localizedError))
			{
				// this is a generic error
				localizedError = string.Format(L10NUtils.Localize("error_message_general"), GetErrorCodeMsg(error));
			}
			// show error dialog
			ShowErrorDialog(localizedError);
			// The reset runs after three seconds whether or not the player dismisses the dialog,
			// or the dialog was suppressed because another was open.
			ClientSingleton.Instance.StartCoroutine(ResetGameAfterTimeout(3.0f));

		}

		IEnumerator ResetGameAfterTimeout(float timeout)
        {
			yield return new UnityEngine.WaitForSeconds(timeout);
			ResetGame(null);
        }

        #region ErrorCodeHandlers
        
        /// <summary>
        /// Errors which require a UI cache clear to get back to a working game.
        /// We don't use this for anything, but I'll keep it anyway
        /// </summary>
        private void AddClearUIErrorHandlers()
        {
        }

        /// <summary>
        /// Errors which require the current scene reloaded when the player hits ok on an error dialog
        /// </summary>
        private void AddResetSceneErrorHandlers()
        {
        }

        /// <summary>
        /// Errors which require the game restarted when the player hits ok on an error dialog
        /// </summary>
        private void AddResetGameErrorHandlers()
        {
            // Auth code 0 and session code 901 need a full reload after the player confirms.
            _resetGameErrorHandlers.Add(new ErrorHandlingData(0, "auth"));
            _resetGameErrorHandlers.Add(new ErrorHandlingData(901, "session"));
        }

        private void AddIgnoreGameErrorHandlers()
        {
            // These crafting errors are swallowed here so that no dialog is shown for them.
            _ignoreGameErrorHandlers.Add(new ErrorHandlingData(20, "crafting_error"));
            _ignoreGameErrorHandlers.Add(new ErrorHandlingData(21, "crafting_error"));
        }

		private void AddTimerErrorHandlers()
		{
			_allianceCooldownHandlers.Add(new ErrorHandlingData(11, "alliance"));
			_allianceCooldownHandlers.Add(new ErrorHandlingData(23, "battle_error"));
			_allianceCooldownHandlers.Add(new ErrorHandlingData(24, "battle_error"));
		}

        #endregion
        /// <summary>
        /// Error identity for list lookup: code plus category, compared by value.
        /// </summary>
        private class ErrorHandlingData
        {
            public ErrorHandlingData(int code, string category)
            {
                Code = code;
                Category = category;
            }

            public ErrorHandlingData(GSError error)
            {
                Code = error.Code;
                Category = error.Category;
            }

            public int Code { get; set; }
            public string Category { get; set; }

            #region EqualsOverride

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj))
                {
                    return false;
                }
                if (ReferenceEquals(this, obj))
                {
                    return true;
                }
                // The exact type is checked, so subclasses never compare equal.
                if (obj.GetType() != typeof(ErrorHandlingData))
                {
                    return false;
                }
                var other = (ErrorHandlingData)obj;
                return Code == other.Code && Category == other.Category;
            }

            public override int GetHashCode()
            {
                // A null category adds nothing to the hash, matching Equals where two null
                // categories are equal.
                return Code.GetHashCode() ^ (Category != null ? Category.GetHashCode() : 0);
            }
            #endregion
        }
    }

}
