/*
 * Drives an alliance header: name, pending-request badge, join or leave button and an extra line
 * holding a full-alliance notice or a current/maximum count. Init stores the counts before
 * applying the mode, and the mode setter derives every visibility and label from the mode plus
 * those counts.
 */
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.UI;
using System;
using UnityEngine;



public class AllianceMembersHeader : MonoBehaviour
{
    /// <summary>
    /// Only MEMBER shows the leave label and the pending badge; NOT_A_MEMBER and MEMBER keep the
    /// button, while the other two hide it and show the extra line.
    /// </summary>
    public enum Mode
    {
        NOT_A_MEMBER,
        NOT_A_MEMBER_FULL, //Used to show the full message next to the number
        MEMBER,
        ALREADY_IN_ANOTHER //Used to differentiate this case while show the current/max info
    }

    [SerializeField]
    private UILabel _allianceName = null;

    [SerializeField]
    private UILabel _alliancePendingCount = null;

    [SerializeField]
    private GameObject _alliancePendingGroup = null;

    [SerializeField]
    private UIEventListener _buttonListener = null;

    [SerializeField]
    private UIEventListener _backButtonListener = null;

    [SerializeField]
    private UIImageButton _allianceButton = null;

    [SerializeField]
    private UILabel _buttonLabel = null;

    [SerializeField]
    private UILabel _extraInfoLabel = null;

    /// <summary>
    /// Read only when the mode is ALREADY_IN_ANOTHER, to build the extra line's text.
    /// </summary>
    private int _currentCount = 0;
    private int _maxCount = 0;
    private int _pendingCount = 0;

    private Mode _mode = Mode.NOT_A_MEMBER;

    public string AllianceName
    {
        set
        {
            _allianceName.text = value;
        }
    }

    public int AlliancePendingCount
    {
        set
        {
            _pendingCount = value;

            _alliancePendingGroup.SetActive(value > 0);

            // At zero or below the label is left untouched, since its group is hidden anyway.
            if(value > 0)
            _alliancePendingCount.text = L10NUtils.LocalizeNumber(value);
        }
    }

    public Mode MemberMode
    {
        get { return _mode; }
        set
        {
            _mode = value;
            _extraInfoLabel.gameObject.SetActive( _mode == Mode.NOT_A_MEMBER_FULL || _mode == Mode.ALREADY_IN_ANOTHER);
            if (_mode == Mode.NOT_A_MEMBER_FULL)
            {
                _extraInfoLabel.text = L10NUtils.Localize("alliances_cannot_join_full");
            }
            else if(_mode == Mode.ALREADY_IN_ANOTHER)
            {
                _extraInfoLabel.text = String.Format("{0}/{1}", L10NUtils.LocalizeNumber(_currentCount), L10NUtils.LocalizeNumber(_maxCount));
            }

            // Runs after the pending count setter in Init, so outside MEMBER the badge is hidden
            // even when a count above zero is stored.
            _alliancePendingGroup.gameObject.SetActive(_mode == Mode.MEMBER && _pendingCount > 0);

            _allianceButton.gameObject.SetActive(_mode == Mode.MEMBER || _mode == Mode.NOT_A_MEMBER);

            _buttonLabel.text = _mode == Mode.MEMBER ? L10NUtils.Localize("alliances_leave_short") : L10NUtils.Localize("alliances_join_short");
        }
    }

    public void Init(Mode mode, string allianceName, int currentMembersCount, int maxMembersCount, int pendingCount = 0)
    {
        _currentCount = currentMembersCount;
        _maxCount = maxMembersCount;

        // Other modes skip this, so _pendingCount keeps whatever an earlier call stored.
        if(mode == Mode.MEMBER)
        {
            AlliancePendingCount = pendingCount;
        }

        // Applied after storing the counts because ALREADY_IN_ANOTHER formats them; 12 and 20 give
        // 12/20 in localized digits.
        MemberMode = mode;
        AllianceName = allianceName;
    }

    public UIEventListener GetAllianceButtonListener()
    {
        return _buttonListener;
    }

    public UIEventListener GetBackButtonListener()
    {
        return _backButtonListener;
    }
}
