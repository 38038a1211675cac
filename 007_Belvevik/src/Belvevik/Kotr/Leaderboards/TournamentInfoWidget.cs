using System;
using UnityEngine;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.Utility;

namespace Belvevik.Kotr.Leaderboards
{
    /// <summary>
    /// Displays information about a tournament.
    /// </summary>
    public class TournamentInfoWidget : MonoBehaviour
    {
        /// <summary>
        /// The running mode is lower-cased before being inserted, so ANNOUNCING becomes the key
        /// suffix "announcing".
        /// </summary>
        private static readonly string TIME_FMT_KEY = "leaderboards_screen_tournament_mode_{0}";

        [SerializeField] private UILabel	_tournamentName;
        [SerializeField] private UILabel    _leftLabel;
        [SerializeField] private UILabel	_timeRemaining;
        [SerializeField] private UISprite	_icon;
        [SerializeField] private UILabel	_description;
        [SerializeField] private RadioButton    _longDescriptionRadio;
        [SerializeField] private RadioButton    _longDescriptionCloseRadio;
        /// <summary>
        /// Raised every frame while time remaining is at or below 0 in a mode other than ANNOUNCING,
        /// so a handler may be called many times.
        /// </summary>
        public UIEventListener.VoidDelegate onNoTimeRemaining;

        private Tournament _tournament;
        private TournamentRunningMode _mode;
        private UIEventListener		_longDescriptionButton;
        private UIEventListener		_longDescriptionCloseButton;

        //-----------------------------------------------------------------------------
        private void Awake()
        {
            // Both radios must have a UIEventListener component, otherwise these getters return
            // null.
            this._longDescriptionButton = this._longDescriptionRadio.GetComponent<UIEventListener>();
            this._longDescriptionCloseButton = this._longDescriptionCloseRadio.GetComponent<UIEventListener>();
        }

        /// <summary>
        /// Gets the event listener for the long description button.
        /// </summary>
        /// <returns>The long description button.</returns>
        //-----------------------------------------------------------------------------
        public UIEventListener GetLongDescriptionButton()
        {
            return this._longDescriptionButton;
        }

        /// <summary>
        /// Gets the event listener for the long description close button.
        /// </summary>
        /// <returns>The long description close button.</returns>
        //-----------------------------------------------------------------------------
        public UIEventListener GetLongDescriptionCloseButton()
        {
            return this._longDescriptionCloseButton;
        }

        //-----------------------------------------------------------------------------
        public void ResetInfoButton()
        {
            this._longDescriptionRadio.isChecked = false;
            this._longDescriptionCloseRadio.isChecked = false;
        }

        // -----------------------------------------------------------------------------
        // PUBLIC METHODS
        //-----------------------------------------------------------------------------
        
        /// <summary>
        /// Initialize the widget with the specified tournament data.
        /// </summary>
        /// <param name="tournament">Tournament.</param>
        public void Init(Tournament tournament)
        {
            this._tournament = tournament;
            // The mode is cached so that Update can detect a change and rebuild the labels.
            this._mode = this._tournament.TimeInfo.RunningMode;

            this._tournamentName.text = tournament.Name;
            this._leftLabel.text = L10NUtils.Localize(string.Format(TIME_FMT_KEY, _mode.ToString().ToLower()));
            // The countdown is hidden for upcoming tournaments; the time text is still updated but
            // not shown.
            this._timeRemaining.gameObject.SetActive(_mode != TournamentRunningMode.ANNOUNCING);
            this.UpdateTimeRemaining();

            this._description.text = Utilities.ProcessPlatformString(this._tournament.Description);
            this._icon.spriteName = string.Format("tournament_badge_{0}", this._tournament.Icon);
        }

        //-----------------------------------------------------------------------------
        private void UpdateTimeRemaining()
        {
            this._timeRemaining.text = L10NUtils.LocalizeTime(this._tournament.TimeInfo.TimeRemaining, false);
        }

        private void Update()
        {
            // Nothing happens until Init has supplied a tournament.
            if (this._tournament != null)
            {
                this.UpdateTimeRemaining();
                TournamentRunningMode newMode = this._tournament.TimeInfo.RunningMode;
                if (newMode != _mode)
                {
                    // Re-running Init on a mode change refreshes the mode label, the countdown
                    // visibility, the description and the icon.
                    Init(this._tournament);
                }
                // Fires on every frame after expiry, not just once, until the mode changes or the
                // handler stops it.
                if (onNoTimeRemaining != null &&
                    newMode != TournamentRunningMode.ANNOUNCING &&
                    this._tournament.TimeInfo.TimeRemaining <= 0)
                {
                    onNoTimeRemaining(this.gameObject);
                }
                // Init has already set _mode to the same value, so this line matters when the mode
                // has not changed.
                this._mode = newMode;
            }
        }
    }
}
