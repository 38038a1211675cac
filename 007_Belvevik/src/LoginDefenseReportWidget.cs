/*
 * Fills and drives one panel of the login defense report, which describes the last player who
 * attacked the keep. SetData stores the attacker's kingdom info and the range flags, decides which
 * parts are visible, and then fills the shield section through UpdateTimeRemaining. Awake must run
 * before SetData, because it creates the sigil button that SetData initializes. The revenge button
 * reads the flags that SetData stored. If any flag blocks an attack, it shows a yes/no alert whose
 * confirmation only moves the map to the attacker. Otherwise it closes the report screen and opens
 * the attack screen.
 */
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Utility;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using UnityEngine;

public class LoginDefenseReportWidget : MonoBehaviour
{
    /// <summary>
    /// These are sprite names for the shield icon, chosen in UpdateTimeRemaining.
    /// </summary>
    private static readonly string SHIELD_ICON_SHIELDED = "defense_settlement_shielded";
    private static readonly string SHIELD_ICON_EXPIRED = "defense_settlement_expired";
    /// <summary>
    /// These are localization keys. The ACTIVE title and both INACTIVE descriptions take a
    /// formatted hour count.
    /// </summary>
    private static readonly string REPORT_ACTIVE_TITLE = "login_report_shield_active";
    private static readonly string REPORT_ACTIVE_DESC = "login_report_shield_active_desc";
    private static readonly string REPORT_INACTIVE_TITLE = "login_report_shield_inactive";
    private static readonly string REPORT_INACTIVE_DESC = "login_report_shield_inactive_desc";
    private static readonly string REPORT_CANT_ATTACK_TITLE = "login_report_can_not_attack_title";
    private static readonly string REPORT_CANT_ATTACK_DESC = "login_report_can_not_attack_desc";
    private static readonly string REPORT_CANT_ATTACK_LEVEL_DESC = "login_report_can_not_attack_level_desc";
    private static readonly string REPORT_CANT_ATTACK_PROVINCE_DESC = "popup_cannot_attack_beginner";
    private static readonly string REPORT_ARCHIVED_PLAYER = "login_report_player_archived";

    [SerializeField]
    private PrefabInstantiator _sigilButtonHolder;
    [SerializeField]
    private UILabel _playerLabel;
    [SerializeField]
    private UILabel _playerLevelLabel;
    [SerializeField]
    private UILabel _allianceLabel;
    [SerializeField]
    private UIEventListener _revengeButton;
    [SerializeField]
    private UILabel _shieldTitle;
    [SerializeField]
    private UILabel _shieldDesc;
    [SerializeField]
    private UILabel _shieldTime;
    [SerializeField]
    private UISprite _shieldIcon;
    [SerializeField]
    private GameObject _bloodSpatterGO;
    [SerializeField]
    private GameObject _levelGO;
    [SerializeField]
    private TweenGroup _showTween;
    [SerializeField]
    private GameObject _cantAttackGroup;
    [SerializeField]
    private UILabel _provinceLabel;

    private SigilButton _sigilButton;
    private KingdomInfo _info;
    private string _userId;
    private IUIStateManager _stateManager;

    /// <summary>
    /// All three flags start true. SetData overwrites every one of them, and sets all of them false
    /// for an archived attacker.
    /// </summary>
    private bool _inRealmRange = true;
    private bool _inLevelRange = true;
    private bool _isPvpAgainstTargetAllowed = true;

    private void Awake()
    {
        _stateManager = ClientSingleton.Instance.UIStateManager;
        _sigilButton = _sigilButtonHolder.InstantiatePrefab<SigilButton>();

        // Removing the handler before adding it leaves exactly one subscription, even if this
        // handler was already attached.
        _revengeButton.onClick -= OnRevengeClick;
        _revengeButton.onClick += OnRevengeClick;
    }

    /// <summary>
    /// Does nothing until SetData has set _info. The checks run in the order realm, level, PvP
    /// permission, so only the first failing reason is shown.
    /// </summary>
    private void OnRevengeClick(GameObject go)
    {
        if (_info != null)
        {
            if (!_inRealmRange)
            {
                Utilities.ShowAlert(
                    Alert.AlertType.yesOrNo,
                    L10NUtils.Localize(REPORT_CANT_ATTACK_TITLE),
                    L10NUtils.Localize(REPORT_CANT_ATTACK_DESC),
                    OnRevengeDecision);
            }
            else if (!_inLevelRange)
            {
                Utilities.ShowAlert(
                    Alert.AlertType.yesOrNo,
                    L10NUtils.Localize(REPORT_CANT_ATTACK_TITLE),
                    L10NUtils.Localize(REPORT_CANT_ATTACK_LEVEL_DESC),
                    OnRevengeDecision);
            }
            else if(!_isPvpAgainstTargetAllowed)
            {
                // The same localized minimum PvP level fills both placeholders in the beginner
                // text.
                var countDownLevel = L10NUtils.LocalizeNumber(ServerConfig.StaticModel.Config.PvpConfig.MinPvpLevel);
                Utilities.ShowAlert(
                    Alert.AlertType.yesOrNo, L10NUtils.Localize(REPORT_CANT_ATTACK_TITLE),
                    string.Format(L10NUtils.Localize(REPORT_CANT_ATTACK_PROVINCE_DESC),
                    countDownLevel, countDownLevel),
                    OnRevengeDecision);
            }
            else
            {
                // Finds the report screen on the UI stack by its resource id and hides it before
                // the attack screen opens.
                _stateManager.HideUI(_stateManager.GetFromStack(LoginDefenseReportScreen.RES_ID));
                ClientSingleton.OpenAttackScreen(_userId, _info.Position);
            }
        }
    }

    /// <summary>
    /// Only a confirmed answer does anything. It moves the map to the attacker's position instead
    /// of starting an attack.
    /// </summary>
    private void OnRevengeDecision(Alert.Action action)
    {
        if (action == Alert.Action.confirmed)
        {
            ClientSingleton.ShowMapPoint(_info.Position);
        }
    }

    public void Show()
    {
        _showTween.Play(true);
    }

    /// <summary>
    /// The realm range flag comes from attackerInfo. inLevelRange and attackAllowed come from the
    /// caller.
    /// </summary>
    public void SetData(LoginReportData.LastKeepAttackerInfo attackerInfo, bool inLevelRange, bool attackAllowed)
    {
        _info = attackerInfo.kingdomInfo;
        _userId = attackerInfo.userId;

        // A default KingdomInfo marks an archived player, so all the attacker-specific parts are
        // hidden.
        _sigilButton.gameObject.SetActive(!_info.IsDefault);
        _playerLevelLabel.gameObject.SetActive(!_info.IsDefault);
        _allianceLabel.gameObject.SetActive(!_info.IsDefault);
        _revengeButton.gameObject.SetActive(!_info.IsDefault);
        _bloodSpatterGO.SetActive(!_info.IsDefault);
        _levelGO.SetActive(!_info.IsDefault);

        if (_info.IsDefault)
        {
            // show archived info
            _playerLabel.text = L10NUtils.Localize(REPORT_ARCHIVED_PLAYER);

            _inRealmRange = false;
            _inLevelRange = false;
            _isPvpAgainstTargetAllowed = false;
        }
        else
        {
            _sigilButton.Init(_userId, _info);
            _playerLabel.text = _info.Name;
            _playerLevelLabel.text = L10NUtils.LocalizeNumber(_info.Level);

            _inRealmRange = attackerInfo.inRealmRange;
            _inLevelRange = inLevelRange;
            _isPvpAgainstTargetAllowed = attackAllowed;

            if (attackerInfo.allianceName != null)
            {
                _allianceLabel.text = attackerInfo.allianceName;
            }
            else
            {
                _allianceLabel.text = string.Empty;
            }
        }

        var MapService = KotrContext.Instance.ServerContext.Api.Services.GetService<WorldMapService>();
        // Revenge requires the attacker's tile to be in our world and the attacker not to be
        // archived. This result overrides the visibility already set above for the revenge button
        // and the blood spatter.
        bool showRevenge = MapService.IsTileInOurWorld(attackerInfo.kingdomInfo.Position) && !_info.IsDefault;

        _revengeButton.gameObject.SetActive(showRevenge);
        _bloodSpatterGO.SetActive(showRevenge);
        // The cannot-attack group is shown exactly when revenge is hidden.
        _cantAttackGroup.SetActive(!showRevenge);

        var worldCenter = MapUtils.TileToWorld(attackerInfo.kingdomInfo.Position);
        // The tile is converted to world coordinates before asking which world contains it. The id
        // is shown one-based, so world 0 displays as province 1.
        _provinceLabel.text = L10NUtils.Localize("coord_province_long") + " " + (MapService.GetWorldId(worldCenter) + 1);
        UpdateTimeRemaining(attackerInfo.griefShieldData.ShieldDuration, attackerInfo.griefShieldData.TimeRemaining);
    }

    /// <summary>
    /// shieldDuration is turned into hours by integer division by 3600. For example, 5400 becomes 1
    /// and any value below 3600 becomes 0. The remaining time is in milliseconds.
    /// </summary>
    public void UpdateTimeRemaining(int shieldDuration, long shieldTimeReaminingMillis)
    {
        // The time label is hidden unless some time remains, but its text is set either way.
        _shieldTime.gameObject.SetActive(shieldTimeReaminingMillis > 0);

        _shieldTime.text = L10NUtils.LocalizeTime(shieldTimeReaminingMillis, false);

        // Only exactly zero counts as expired. A negative value takes the active branch, with its
        // time label hidden.
        if (shieldTimeReaminingMillis == 0)
        {
            _shieldTitle.text = L10NUtils.Localize(REPORT_INACTIVE_TITLE);
            _shieldDesc.text = string.Format(L10NUtils.Localize(REPORT_INACTIVE_DESC), L10NUtils.LocalizeNumber(shieldDuration / 3600));
            Utilities.ChangeSprite(_shieldIcon, SHIELD_ICON_EXPIRED);
        }
        else
        {
            _shieldTitle.text = string.Format(L10NUtils.Localize(REPORT_ACTIVE_TITLE), L10NUtils.LocalizeNumber(shieldDuration / 3600));
            _shieldDesc.text = L10NUtils.Localize(REPORT_ACTIVE_DESC);
            Utilities.ChangeSprite(_shieldIcon, SHIELD_ICON_SHIELDED);
        }
    }
}
