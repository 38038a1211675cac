/*
 * Builds and fills one leaderboard row for a player milestone, laid out as padding, rank medal,
 * level, name, score and a view-on-map button. CreateCommonWidgets must run before
 * CreateUniqueWidgets, which reads the level widget the former creates. Both append to _colItems
 * and the two combo lists in matching order. SetData and UpdateData accept any LeaderboardRowData
 * and apply only the base Setup, so the row stores no per-row callback of its own.
 */
namespace Belvevik.Kotr.Leaderboards
{
	using System.Collections.Generic;
	
	using Belvevik.Shared.Utility;
	using Belvevik.Shared.Utility.Locale;

    /// <summary>
    /// Specific widget related to the tournament player milestone.
    /// </summary>
    public class TournamentPlayerMilestoneRow : LeaderboardRow
    {
        /// <summary>
        /// Initialize this instance.
        /// </summary>
        public override void Init()
        {
            // Unlike the alliance milestone row, _careThatIsPlayer is left however base.Init sets
            // it.
            base.Init();
        }

        /// <summary>
        /// Implementation of the base class's <see cref="SetData"/>.
        /// </summary>
        /// <param name="data">
        /// The data, should be a <see cref="LeaderboardRowData"/> instance.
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
            // Any LeaderboardRowData subclass passes, including TournamentAllianceRowData, whose
            // extra fields are then ignored; other types throw InvalidCastException.
            this.SetupPlusUnique((LeaderboardRowData)data);
        }

        private void SetupPlusUnique(LeaderboardRowData data)
        {
            // Only the shared base fields are applied, so this row's click handling does not
            // depend on the data passed in.
            this.Setup(data);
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

            // Replacing both lists drops entries from any earlier build; every column below adds
            // one entry to each, so index n in either list refers to the same widget.
            this._unselectedCombo = new List<DigitWidgetContainer.GameObjectBoolCombo>();
            this._selectedCombo = new List<DigitWidgetContainer.GameObjectBoolCombo>();

            PaddingWidget firstPadding = 
                Utilities.InstantiatePrefab("PaddingWidget").GetComponent<PaddingWidget>();
            // 5 wide by 50 high, matching the 50 height of the score text rect.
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
            // AddDivider's returned object is registered in both lists like every other column to
            // keep them parallel.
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
            // The name column uses the inherited _playerNameRect rather than the fixed 105 by 50
            // rect that the score column gets.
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
            // Needs _playerLevelWidget created by CreateCommonWidgets; set true here, the opposite
            // of both alliance rows.
            this._playerLevelWidget.UseLevel = true;

            this._divName = this.AddDivider();

            this._unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(this._divName, true));
            this._selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(this._divName, true));

            //victory level
            this._scoreValueWidget = Utilities.InstantiatePrefab("SingleLineTextWidget").GetComponent<SingleLineTextWidget>();
            this._scoreValueWidget.Init(new UnityEngine.Rect(0, 0, 105, 50), 7, -14);
            this._colItems.Add(_scoreValueWidget.gameObject);
            this._unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_scoreValueWidget.gameObject, true));
            // Flagged true when unselected and false when selected, the mirror of the button
            // column below.
            this._selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_scoreValueWidget.gameObject, false));

            //view on map button
            this._buttonWidget = Utilities.InstantiatePrefab("LeaderboardButtonWidget").GetComponent<LeaderboardButtonWidget>();
            this._buttonWidget.Button = LeaderboardButtonWidget.ButtonType.VIEW_ON_MAP;
            this._buttonWidget.Label = L10NUtils.Localize("leaderboards_screen_viewmap_button");
            // Assigned with = rather than +=, so OnViewOnMapClick replaces any handler already on
            // the listener.
            this._buttonWidget.GetEventListener().onClick = this.OnViewOnMapClick;
            this._colItems.Add(this._buttonWidget.gameObject);
            // false when unselected and true when selected, the reverse of the score column's
            // pair.
            this._unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(this._buttonWidget.gameObject, false));
            this._selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(this._buttonWidget.gameObject, true));
        }
    }
}
