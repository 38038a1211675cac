namespace Belvevik.Kotr.Leaderboards
{
    using Belvevik.Shared.Utility;
    using Belvevik.Shared.Utility.Locale;

    /// <summary>
    /// Specific widget related to tournament alliance row.  Shows the alliance's
    /// level, badge, and name, with a VIEW MEMBERS button at the end.
    /// </summary>
    public class TournamentAllianceRow : LeaderboardRow
    {

        /// <summary>
        /// Filled by SetupPlusUnique; null until the first SetData or UpdateData call.
        /// </summary>
        private LeaderboardsScreen.OnViewMembersPressedDelegate _viewMembersCallback;
        private bool _gotAllianceInfo;

        /// <summary>
        /// Initialize this instance.
        /// </summary>
        public override void Init()
        {
            base.Init();
            // Clears the player flag after base initialisation so the base row does not treat the
            // alliance entry as the local player.
            this._careThatIsPlayer = false;
        }

        /// <summary>
        /// Implementation of the base class's <see cref="SetData"/>.
        /// </summary>
        /// <param name="data">
        /// The data, should be a <see cref="TournamentAllianceRowData"/> instance.
        /// </param>
        public override void SetData(object data)
        {
            UpdateData(data);
        }

        /// <summary>
        /// Updates the data in this widget.
        /// </summary>
        /// <param name="data">Data.</param>
        public override void UpdateData(object data)
        {
            // The cast throws if data is not a TournamentAllianceRowData.
            this.SetupPlusUnique((TournamentAllianceRowData)data);
        }

        private void SetupPlusUnique(TournamentAllianceRowData data)
        {
            this.Setup(data);
            this._viewMembersCallback = data.viewMembersCallback;
            this._gotAllianceInfo = data.gotAllianceInfo;
        }

        private void ViewMembersClicked(UnityEngine.GameObject button)
        {
            // Both a callback and loaded alliance info are needed, otherwise the click is ignored.
            if (this._viewMembersCallback != null && this._gotAllianceInfo)
            {
                _viewMembersCallback(this.RowId);
            }
        }

        /// <summary>
        /// Create the unique widgets.
        /// </summary>
        protected override void CreateUniqueWidgets()
        {
            // This row has no CreateCommonWidgets override, so this assumes the base class has
            // already created _playerLevelWidget.
            this._playerLevelWidget.UseLevel = false;

            this._divName = this.AddDivider();

            this._unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(this._divName, true));
            this._selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(this._divName, true));

            //victory level
            this._scoreValueWidget = Utilities.InstantiatePrefab("SingleLineTextWidget").GetComponent<SingleLineTextWidget>();
            this._scoreValueWidget.Init(new UnityEngine.Rect(0, 0, 105, 50), 7, -14);
            this._colItems.Add(_scoreValueWidget.gameObject);
            this._unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_scoreValueWidget.gameObject, true));
            // The score shows when the row is unselected and the button shows when it is selected,
            // so the two swap places in one slot.
            this._selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_scoreValueWidget.gameObject, false));

            //member button
            this._buttonWidget = Utilities.InstantiatePrefab("LeaderboardButtonWidget").GetComponent<LeaderboardButtonWidget>();
            this._buttonWidget.Button = LeaderboardButtonWidget.ButtonType.VIEW_MEMBERS;
            this._buttonWidget.Label = L10NUtils.Localize("leaderboards_screen_members_button");
            // Subscribes with +=, so running this method again would add a duplicate handler.
            this._buttonWidget.GetEventListener().onClick += this.ViewMembersClicked;
            this._colItems.Add(this._buttonWidget.gameObject);
            this._unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(this._buttonWidget.gameObject, false));
            this._selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(this._buttonWidget.gameObject, true));
        }
    }
}
