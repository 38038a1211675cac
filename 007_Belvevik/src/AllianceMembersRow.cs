/*
 * Turns one AllianceMembersRowData into a leaderboard row showing a member's or applicant's role,
 * map location and score, and decides which action buttons appear when the row is selected.
 * CreateUniqueWidgets builds the extra columns and fills the visibility lists; SetData and
 * UpdateData hand the data to SetupPlusUnique, which writes the labels, wires kick, accept and
 * reject callbacks and stores the row's and viewer's roles. UpdateSelectedState later reads those
 * stored roles to choose a list, so data must be set before selection is redrawn for the choice to
 * reflect it.
 */
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using System.Collections.Generic;
using UnityEngine;
using Belvevik.Shared.UI;

public class AllianceMembersRow : LeaderboardRow
{
    /// <summary>
    /// Extra columns built by CreateUniqueWidgets; SetupPlusUnique null-checks the location and
    /// battle ones before writing.
    /// </summary>
    private SingleLineTextWidget            _roleWidget                 = null;
    private SingleLineTextWidget            _locationWidget             = null;
    private SingleLineTextWidget            _battleWidget               = null;

    /// <summary>
    /// Action buttons whose click handlers are replaced from the row data on every SetupPlusUnique
    /// call.
    /// </summary>
    private GameObject                      _removeButtonWidget         = null;
    private GameObject                      _acceptButtonWidget         = null;
    private GameObject                      _rejectButtonWidget         = null;

    /// <summary>
    /// Visibility lists used for a selected member row seen by a leader, and for a selected pending
    /// row seen by a leader or member; only CreateUniqueWidgets fills them.
    /// </summary>
    private List<DigitWidgetContainer.GameObjectBoolCombo> _selectedLeaderMemberCombo = null;
    private List<DigitWidgetContainer.GameObjectBoolCombo> _selectedLeaderPendingCombo = null;

    /// <summary>
    /// Copied from the data in SetupPlusUnique and read later when the background and selection
    /// state are redrawn.
    /// </summary>
    private AllianceMembersRowData.AllianceRole _allianceRole;
    private AllianceMembersRowData.AllianceRole _viewerAllianceRole;

    public override void Init()
    {
        // CreateUniqueWidgets only adds to these lists and never creates them, so they must exist
        // before it runs.
        _selectedLeaderMemberCombo = new List<DigitWidgetContainer.GameObjectBoolCombo>();
        _selectedLeaderPendingCombo = new List<DigitWidgetContainer.GameObjectBoolCombo>();
        // With this false, the player's own row skips the first branch of UpdateSelectedState and
        // gets role-based buttons like any other row.
        _careThatIsPlayer = false;
        base.Init();
    }

    public override void SetData(object data)
    {
        UpdateData(data);
    }

    public override void UpdateData(object data)
    {
        // Both entry points funnel into SetupPlusUnique; data of any type other than
        // AllianceMembersRowData makes the cast throw InvalidCastException.
        SetupPlusUnique((AllianceMembersRowData)data);
    }

    public void SetupPlusUnique(AllianceMembersRowData data)
    {
        // Base Setup runs first; the code below then writes the alliance-specific columns and
        // colors.
        Setup(data);

        // Pending requests use the alliance color, everything else white; the same color goes to
        // every label written below, and UpdateBGSpriteSelectedState repeats the rule for the
        // background.
        Color fontColor = (data.rowAllianceRole == AllianceMembersRowData.AllianceRole.PENDING) ? Utilities.KOTR_Alliance_OnBlack_Own_Color : Color.white;
        _allianceRole = data.rowAllianceRole;
        _viewerAllianceRole = data.viewerAllianceRole;

        // Maps the row role to a localized title; any role other than leader, member or pending
        // shows "?".
        if (data.rowAllianceRole == AllianceMembersRowData.AllianceRole.LEADER)
        {
            _roleWidget.SetLabelText(L10NUtils.Localize("alliances_role_leader"), UIWidget.Pivot.Center, 116, fontColor);
        }
        else if (data.rowAllianceRole == AllianceMembersRowData.AllianceRole.MEMBER)
        {
            _roleWidget.SetLabelText(L10NUtils.Localize("alliances_role_member"), UIWidget.Pivot.Center, 116, fontColor);
        }
        else if (data.rowAllianceRole == AllianceMembersRowData.AllianceRole.PENDING)
        {
            _roleWidget.SetLabelText(L10NUtils.Localize("alliances_description_pending"), UIWidget.Pivot.Center, 116, fontColor);
        }
        else
        {
            _roleWidget.SetLabelText("?", UIWidget.Pivot.Center, 116, fontColor);
        }

        // Each button's onClick is reassigned from this row's data, so a reused row does not fire
        // the previous entry's kick, reject or accept callback; a widget without a
        // LeaderboardEventListener keeps its handler.
        if (_removeButtonWidget != null && _removeButtonWidget.GetComponent<LeaderboardEventListener>() != null)
        {
            _removeButtonWidget.GetComponent<LeaderboardEventListener>().Button.onClick = data.onKickMemberCallback;
        }

        if (_rejectButtonWidget != null && _rejectButtonWidget.GetComponent<LeaderboardEventListener>() != null)
        {
            _rejectButtonWidget.GetComponent<LeaderboardEventListener>().Button.onClick = data.onRejectMemberCallback;
        }

        if (_acceptButtonWidget != null && _acceptButtonWidget.GetComponent<LeaderboardEventListener>() != null)
        {
            _acceptButtonWidget.GetComponent<LeaderboardEventListener>().Button.onClick = data.onAcceptMemberCallback;
        }

        // Without a map point the location label is not rewritten and keeps its prior text.
        if (data.mapPoint != null && _locationWidget != null)
        {
            _locationWidget.SetLabelText(data.mapPoint.ToFancyString(), UIWidget.Pivot.Center, 116, fontColor);
        }

        if (_battleWidget != null)
        {
            // The score is localized and anchored top-right, unlike the centered role and location
            // text.
            _battleWidget.SetLabelText(L10NUtils.LocalizeNumber(data.score), UIWidget.Pivot.TopRight, 125, fontColor);
        }

        // Rank and name, built by the base row, get the same pending tint.
        _rankMedalWidget.LabelColor = fontColor;
        _playerNameWidget.LabelColor = fontColor;
    }

    /// <summary>
    /// The player's own row always shows the selected background, others only while selected;
    /// pending rows tint it with the alliance color.
    /// </summary>
    protected override void UpdateBGSpriteSelectedState()
    {
        if (_playersRow)
        {
            _selectedBg.gameObject.SetActive(true);
        }
        else
        {
            _selectedBg.gameObject.SetActive(Selected);
        }

        Color bgColor = (_allianceRole == AllianceMembersRowData.AllianceRole.PENDING) ? Utilities.KOTR_Alliance_OnBlack_Own_Color : Color.white;
        _selectedBg.color = bgColor;
    }

    // selected state setter
    protected override void UpdateSelectedState()
    {
        // Background first, then the widget list: a selected row picks a list from the viewer's
        // role and this row's role. For example a leader selecting a member row gets the kick
        // button, a leader or member selecting a pending row gets accept and reject, and a leader
        // selecting the leader row, or any other viewer role, gets the plain selected list with
        // the map button.
        UpdateBGSpriteSelectedState();

        if (Selected)
        {
            if (_playersRow && _careThatIsPlayer)
            {
                _row.SetWidgetsActive(_unselectedCombo);
            }
            else if (_viewerAllianceRole == AllianceMembersRowData.AllianceRole.LEADER)
            {
                if (_allianceRole == AllianceMembersRowData.AllianceRole.MEMBER)
                {
                    _row.SetWidgetsActive(_selectedLeaderMemberCombo);
                }
                else if (_allianceRole == AllianceMembersRowData.AllianceRole.PENDING)
                {
                    _row.SetWidgetsActive(_selectedLeaderPendingCombo);
                }
                else
                {
                    _row.SetWidgetsActive(_selectedCombo);
                }
            }
            else if (_viewerAllianceRole == AllianceMembersRowData.AllianceRole.MEMBER)
            {
                // A plain member also gets the pending list, with accept and reject, for a pending
                // row.
                if (_allianceRole == AllianceMembersRowData.AllianceRole.PENDING)
                {
                    _row.SetWidgetsActive(_selectedLeaderPendingCombo);
                }
                else
                {
                    _row.SetWidgetsActive(_selectedCombo);
                }
            }
            else
            {
                _row.SetWidgetsActive(_selectedCombo);
            }
        }
        else
        {
            // Unselected rows show the same list whatever the roles.
            _row.SetWidgetsActive(_unselectedCombo);
        }
    }

    /// <summary>
    /// Creates the extra columns in this order and registers each with a default visibility in both
    /// base lists: action buttons hidden in both, role, location and dividers visible in both,
    /// battle score visible only unselected, view-on-map button visible only selected. It then
    /// fills both leader lists, each naming the base row widgets as well as the new ones.
    /// </summary>
    protected override void CreateUniqueWidgets()
    {
        _playerLevelWidget.UseLevel = true;

        GameObject _divPlayerName = AddDivider();
        _unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_divPlayerName, true));
        _selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_divPlayerName, true));

        _removeButtonWidget = Utilities.InstantiatePrefab("LeaderboardRemoveAllianceWidget");
        _unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_removeButtonWidget, false));
        _selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_removeButtonWidget, false));
        _colItems.Add(_removeButtonWidget);

        _rejectButtonWidget = Utilities.InstantiatePrefab("LeaderboardRejectAllianceWidget");
        _unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_rejectButtonWidget, false));
        _selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_rejectButtonWidget, false));
        _colItems.Add(_rejectButtonWidget);

        _roleWidget = Utilities.InstantiatePrefab("SingleLineTextWidget").GetComponent<SingleLineTextWidget>();
        _roleWidget.Init(new Rect(0, 0, 130, 50), 7, -14);
        _colItems.Add(_roleWidget.gameObject);
        _unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_roleWidget.gameObject, true));
        _selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_roleWidget.gameObject, true));

        GameObject _divRole = AddDivider();
        _unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_divRole, true));
        _selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_divRole, true));

        _locationWidget = Utilities.InstantiatePrefab("SingleLineTextWidget").GetComponent<SingleLineTextWidget>();
        _locationWidget.Init(new Rect(0, 0, 130, 50), 7, -14);
        _colItems.Add(_locationWidget.gameObject);
        _unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_locationWidget.gameObject, true));
        _selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_locationWidget.gameObject, true));

        _acceptButtonWidget = Utilities.InstantiatePrefab("LeaderboardAcceptAllianceWidget");
        _unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_acceptButtonWidget, false));
        _selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_acceptButtonWidget, false));
        _colItems.Add(_acceptButtonWidget);

        GameObject _divStars = AddDivider();
        _unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_divStars, true));
        _selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_divStars, true));

        _battleWidget = Utilities.InstantiatePrefab("SingleLineTextWidget").GetComponent<SingleLineTextWidget>();
        _battleWidget.Init(new Rect(0, 0, 130, 50), 7, -14);
        _colItems.Add(_battleWidget.gameObject);
        _unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_battleWidget.gameObject, true));
        // The score hides on selection while the view-on-map button below shows only then, so the
        // two swap places.
        _selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_battleWidget.gameObject, false));

        _buttonWidget = Utilities.InstantiatePrefab("LeaderboardAllianceButtonWidget").GetComponent<LeaderboardButtonWidget>();
        // Clicking the map button calls the inherited OnViewOnMapClick.
        _buttonWidget.GetEventListener().onClick = OnViewOnMapClick;
        _buttonWidget.Button = LeaderboardButtonWidget.ButtonType.VIEW_ON_MAP;
        _buttonWidget.Label = L10NUtils.Localize("leaderboards_screen_viewmap_button");
        _colItems.Add(_buttonWidget.gameObject);
        _unselectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_buttonWidget.gameObject, false));
        _selectedCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_buttonWidget.gameObject, true));

        //This is the active ones when the viewer is
        //the leader and the row is a member
        _selectedLeaderMemberCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_rankMedalWidget.gameObject, true));
        _selectedLeaderMemberCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_divRank, true));
        _selectedLeaderMemberCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_rankMovementWidget.gameObject, true));
        _selectedLeaderMemberCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_divDelta, true));
        _selectedLeaderMemberCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_playerLevelWidget.gameObject, true));
        _selectedLeaderMemberCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_divPlayerLevel, true));
        _selectedLeaderMemberCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_playerNameWidget.gameObject, true));
        _selectedLeaderMemberCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_divPlayerName, true));
        // Compared with the plain selected list, the role text gives way to the remove button and
        // the score stays hidden; accept and reject stay hidden.
        _selectedLeaderMemberCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_roleWidget.gameObject, false));
        _selectedLeaderMemberCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_rejectButtonWidget.gameObject, false));
        _selectedLeaderMemberCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_removeButtonWidget.gameObject, true));
        _selectedLeaderMemberCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_divRole, true));
        _selectedLeaderMemberCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_locationWidget.gameObject, true));
        _selectedLeaderMemberCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_acceptButtonWidget, false));
        _selectedLeaderMemberCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_divStars, true));
        _selectedLeaderMemberCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_buttonWidget.gameObject, true));
        _selectedLeaderMemberCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_battleWidget.gameObject, false));

        //This is the active ones when the viewer is
        //the leader and the row is a pending request
        _selectedLeaderPendingCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_rankMedalWidget.gameObject, true));
        _selectedLeaderPendingCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_divRank, true));
        _selectedLeaderPendingCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_rankMovementWidget.gameObject, true));
        _selectedLeaderPendingCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_divDelta, true));
        _selectedLeaderPendingCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_playerLevelWidget.gameObject, true));
        _selectedLeaderPendingCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_divPlayerLevel, true));
        _selectedLeaderPendingCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_playerNameWidget.gameObject, true));
        _selectedLeaderPendingCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_divPlayerName, true));
        // Here the role and location columns give way to reject and accept, and remove stays
        // hidden.
        _selectedLeaderPendingCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_roleWidget.gameObject, false));
        _selectedLeaderPendingCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_rejectButtonWidget.gameObject, true));
        _selectedLeaderPendingCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_removeButtonWidget.gameObject, false));
        _selectedLeaderPendingCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_divRole, true));
        _selectedLeaderPendingCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_locationWidget.gameObject, false));
        _selectedLeaderPendingCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_acceptButtonWidget, true));
        _selectedLeaderPendingCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_divStars, true));
        _selectedLeaderPendingCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_buttonWidget.gameObject, true));
        _selectedLeaderPendingCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_battleWidget.gameObject, false));
    }

}
