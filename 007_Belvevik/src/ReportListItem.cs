/*
 * A base list row for one battle or scout report. Setup fills the opponent name, crest, level
 * badge, timestamp and new marker. Hovering toggles a highlight background, but not while the new
 * marker is showing. ScoutReportListItem fills its rows by calling Setup.
 */
using System;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using UnityEngine;

[RequireComponent(typeof(UIEventListener))]
public class ReportListItem : MonoBehaviour
{
    public enum ReportType
    {
        BattleListItem = 0,
        ScoutListItem = 1
    }

    public string ReportId
    {
        get;
        protected set;
    }

    public bool Unread
    {
        get;
        set;
    }

    [SerializeField]
    protected SigilSpriteController _sigilController;
    [SerializeField]
    protected UISprite _sigilSprite;
    [SerializeField]
    protected GameObject _newMarkerGroup;
    [SerializeField]
    protected UILabel _playerName;
    [SerializeField]
    protected UILabel _targetLevelPve;
    [SerializeField]
    protected UILabel _targetLevelPvp;
    [SerializeField]
    protected GameObject _targetLevelBG;
    [SerializeField]
    protected UILabel _timeStamp;
    [SerializeField]
    private GameObject _selectedBg;

    private UIEventListener _eventListener;
    /// <summary>
    /// This is the target height used by ScaleCrest.
    /// </summary>
    private float _crestHeight = 40.0f; //desired crest height

    private void Awake()
    {
        _eventListener = gameObject.GetComponent<UIEventListener>();
        // Removing the handler before adding it leaves one subscription, and OnDestroy removes it
        // again.
        _eventListener.onHover -= OnItemHover;
        _eventListener.onHover += OnItemHover;
        _selectedBg.SetActive(false);
    }

    private void OnDestroy()
    {
        _eventListener.onHover -= OnItemHover;
    }

    private void OnItemHover(GameObject go, bool hover)
    {
        // Rows that show the new marker never get the hover background.
        if (_newMarkerGroup.activeSelf)
        {
            return;
        }

        _selectedBg.SetActive(hover);
    }

    public void Setup(string reportId, ReportType type, bool isPve, string userID, string playerName, int level, DateTime timestamp, bool isNew)
    {
        ReportId = reportId;
        _newMarkerGroup.SetActive(isNew);
        _timeStamp.text = L10NUtils.LocalizeTimestamp(timestamp);

        // PvE rows have no opponent, so the name and crest are hidden. PvP rows load the crest
        // through the sigil controller.
        if (!isPve)
        {
            _playerName.gameObject.SetActive(true);
            _playerName.text = playerName;
            _sigilSprite.gameObject.SetActive(true);

            _sigilController.SetupSigilOwner(userID, playerName, true);
        }
        else
        {
            _playerName.gameObject.SetActive(false);
            _sigilSprite.gameObject.SetActive(false);
        }

        // A level below 1 hides the whole badge. Otherwise exactly one of the PvP or PvE labels is
        // shown, and both get the same number.
        if (level < 1)
        {
            // too low lvl to show
            _targetLevelPvp.gameObject.SetActive(false);
            _targetLevelPve.gameObject.SetActive(false);
            _targetLevelBG.SetActive(false);
        }
        else
        {
            _targetLevelBG.SetActive(true);
            _targetLevelPvp.gameObject.SetActive(!isPve);
            _targetLevelPvp.text = L10NUtils.LocalizeNumber(level);
            _targetLevelPve.gameObject.SetActive(isPve);
            _targetLevelPve.text = L10NUtils.LocalizeNumber(level);
        }
    }

    // Resize the crest to desired height (_crestHeight) 
    // while maintaining the aspect ratio for width and height
    protected void ScaleCrest(UISprite sprite)
    {
        float spriteOriginalHeight = sprite.height;
        // Worked example: a sprite 80 high and 60 wide gives a factor of 0.5 and ends up 40 high
        // and 30 wide. Flooring can drop a fraction of a pixel from either side.
        float crestScalingFactor = _crestHeight / spriteOriginalHeight;

        sprite.height = Mathf.FloorToInt(spriteOriginalHeight * crestScalingFactor);
        sprite.width = Mathf.FloorToInt(sprite.width * crestScalingFactor);
    }

    /// <summary>
    /// Releases the crest sprite held by the sigil controller. Setup sets up a new one.
    /// </summary>
    public void ReleaseCrest()
    {
        _sigilController.ReleaseSprite();
    }
}
