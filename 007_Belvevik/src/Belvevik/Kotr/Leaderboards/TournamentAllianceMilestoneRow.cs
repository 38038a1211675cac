/*
 * Builds and fills one leaderboard row for an alliance milestone, laid out as padding, rank medal,
 * level, name, score and a view-members button. CreateCommonWidgets must run before
 * CreateUniqueWidgets, because the latter reads the _playerLevelWidget that the former creates.
 * Both methods append to _colItems, _unselectedCombo and _selectedCombo in the same column order.
 * SetData and UpdateData both pass a TournamentAllianceRowData through SetupPlusUnique. That
 * method stores the callback and flag that ViewMembersClicked checks before it forwards RowId.
 */
namespace Belvevik.Kotr.Leaderboards
{
    using System.Collections.Generic;

    using Belvevik.Shared.Utility;
    using Belvevik.Shared.Utility.Locale;

    /// <summary>
    /// Specific widget related to the tournament alliance milestone.
    /// </summary>
    public class TournamentAllianceMilestoneRow : LeaderboardRow
    {
        /// <summary>
        /// Copied from each row data and overwritten on every update; it stays null until the first
        /// SetData or UpdateData, or when the data keeps its default.
        /// </summary>
        private LeaderboardsScreen.OnViewMembersPressedDelegate _viewMembersCallback;
        /// <summary>
        /// While false, ViewMembersClicked drops clicks even if a callback is set.
        /// </summary>
        private bool _gotAllianceInfo;

        /// <summary>
        /// Initialize this instance.
        /// </summary>
        public override void Init()
        {
            base.Init();
            // Assigned after base.Init so this value is the one left in place, whatever base.Init
            // itself assigns.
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
            this.UpdateData(data);
        }

        /// <summary>
        /// Updates the data in this widget.
        /// </summary>
        /// <param name="data">Data.</param>
        public override void UpdateData(object data)
        {
            // The cast throws InvalidCastException for any other data type; a null passes the cast
            // but fails once SetupPlusUnique reads its fields.
            this.SetupPlusUnique((TournamentAllianceRowData)data);
        }

        private void SetupPlusUnique(TournamentAllianceRowData data)
        {
            // Base fields are applied first, then both alliance values replace those of the
            // previous data, so a reused row never keeps an old callback.
            this.Setup(data);
            this._viewMembersCallback = data.viewMembersCallback;
            this._gotAllianceInfo = data.gotAllianceInfo;
        }

        private void ViewMembersClicked(UnityEngine.GameObject button)
        {
            // Both checks must pass; with the TournamentAllianceRowData defaults (null callback,
            // false flag) a click does nothing.
            if (this._viewMembersCallback != null && this._gotAllianceInfo)
            {
                _viewMembersCallback(this.RowId);
            }
        }

        /// <summary>
        /// Returns true
        /// </summary>
        /// <returns>True.</returns>
        protected override bool IsMilestoneRow()
        {
            return true;
        }

        /// <summary>
        /// Create the common widgets used both by the player milestone
        /// and the row.  Separated into its own method. Overrides 
        /// the base class's <see cref="LeaderboardRow.CreateCommonWidgets()"/>
        /// </summary>
        protected override void CreateCommonWidgets()
        {
            this.scoreWidth = 80;

            // New lists are created here, discarding entries from any earlier build; each widget
            // below adds exactly one entry to each list, keeping both lists parallel to the column
            // order.
            this._unselectedCombo = new List<DigitWidgetContainer.GameObjectBoolCombo>();
            this._selectedCombo = new List<DigitWidgetContainer.GameObjectBoolCombo>();

            PaddingWidget firstPadding = 
                Utilities.InstantiatePrefab("PaddingWidget").GetComponent<PaddingWidget>();
            // 5 wide by 50 high, the same height as the 105 by 50 rect given to the score text
            // below.
            firstPadding.PaddingWidthHeight = new UnityEngine.Vector2(5, 50);
            this._colItems.Add(firstPadding.gameObject);
            this._unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(firstPadding.gameObject, true));
            this._selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(firstPadding.gameObject, true));

            //rank medallion
            this._rankMedalWidget = Utilities.InstantiatePrefab("RankMedalWidget").GetComponent<RankMedalWidget>();
            this._colItems.Add(this._rankMedalWidget.gameObject);
            this._unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(this._rankMedalWidget.gameObject, true));
            this._selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(this._rankMedalWidget.gameObject, true));

            //div 1
            this._divRank = this.AddDivider();
            // The divider returned by AddDivider gets an entry in both lists like any other
            // column, so the indexes stay aligned.
            this._unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(this._divRank, true));
            this._selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(this._divRank, true));


            //player level
            this._playerLevelWidget = Utilities.InstantiatePrefab("PlayerLevelWidget").GetComponent<PlayerLevelWidget>();
            this._playerLevelWidget.SetData(0, string.Empty, true);
            this._colItems.Add(this._playerLevelWidget.gameObject);
            this._unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(this._playerLevelWidget.gameObject, true));
            this._selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(this._playerLevelWidget.gameObject, true));


            //div 2
            this._divPlayerLevel = this.AddDivider();
            this._unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(this._divPlayerLevel, true));
            this._selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(this._divPlayerLevel, true));

            //player name
            this._playerNameWidget = Utilities.InstantiatePrefab("SingleLineTextWidget").GetComponent<SingleLineTextWidget>();
            this._playerNameWidget.Init(this._playerNameRect, 7, -14);
            this._colItems.Add(_playerNameWidget.gameObject);
            this._unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_playerNameWidget.gameObject, true));
            this._selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_playerNameWidget.gameObject, true));
        }

        /// <summary>
        /// Create the unique widgets.
        /// </summary>
        protected override void CreateUniqueWidgets()
        {
            // Needs _playerLevelWidget from CreateCommonWidgets; set false here, the opposite of
            // the player milestone row.
            this._playerLevelWidget.UseLevel = false;

            this._divName = this.AddDivider();

            this._unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(this._divName, true));
            this._selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(this._divName, true));

            //victory level
            this._scoreValueWidget = Utilities.InstantiatePrefab("SingleLineTextWidget").GetComponent<SingleLineTextWidget>();
            this._scoreValueWidget.Init(new UnityEngine.Rect(0, 0, 105, 50), 7, -14);
            this._colItems.Add(_scoreValueWidget.gameObject);
            this._unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_scoreValueWidget.gameObject, true));
            // Flagged true in the unselected list and false in the selected list, the mirror of
            // the button column below.
            this._selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_scoreValueWidget.gameObject, false));

            //member button
            this._buttonWidget = Utilities.InstantiatePrefab("LeaderboardButtonWidget").GetComponent<LeaderboardButtonWidget>();
            this._buttonWidget.Button = LeaderboardButtonWidget.ButtonType.VIEW_MEMBERS;
            this._buttonWidget.Label = L10NUtils.Localize("leaderboards_screen_members_button");
            // Added with +=, so handlers already on the listener remain; the player milestone row
            // replaces them with = instead.
            this._buttonWidget.GetEventListener().onClick += this.ViewMembersClicked;
            this._colItems.Add(this._buttonWidget.gameObject);
            // false when unselected and true when selected, the reverse of the score column's
            // pair.
            this._unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(this._buttonWidget.gameObject, false));
            this._selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(this._buttonWidget.gameObject, true));
        }
    }
}
