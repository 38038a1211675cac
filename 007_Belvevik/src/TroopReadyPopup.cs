/*
 * Popup announcing that troops are ready. SetData takes the unit spec and an amount and shows the
 * type with the count, the name and the battle stats. It fills the good-against and poor-against
 * labels from a fixed table per troop type. Its button closes the popup and opens the commanders
 * screen. The widget settings ask for a close button, the troop image and a glow.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using UnityEngine;

public class TroopReadyPopup : MonoBehaviour, IPopupWidget
{
    [SerializeField] private UILabel _troopType;

    [SerializeField] private UILabel _troopName;

    [SerializeField] private UILabel _attack;

    [SerializeField] private UILabel _armour;

    [SerializeField] private UILabel _speed;

    [SerializeField] private UILabel _carry;

    [SerializeField] private UILabel _size;

    [SerializeField] private UILabel _good;

    [SerializeField] private UILabel _poor;

    [SerializeField] private UIEventListener _viewArmiesButton;

    private string _imagePath;

    private IUIStateManager _stateManager;

    private void Awake()
    {
        _stateManager = ClientSingleton.Instance.UIStateManager;
    }

    private void Start()
    {
        _viewArmiesButton.onClick += ViewArmiesClick;
    }

    /// <summary>
    /// The popup's parent container is hidden first, then a new CommandersScreen instance is
    /// created and shown through the same state manager.
    /// </summary>
    public void ViewArmiesClick(GameObject go)
    {
        _stateManager.HideUI(transform.parent.gameObject);

        GameObject commandersDialog = ClientSingleton.Instance.UIStateManager.InstantiateUI("CommandersScreen");
        _stateManager.ShowUI(commandersDialog);
    }

    public void SetData(params object[] args)
    {
        // Expects args[1] as the UnitSpec and args[2] as the int amount; args[0] is not read.
        UnitSpec troop = (UnitSpec) args[1];
        int amount = (int) args[2];

        _imagePath = "troopImages/troop_fullsize_" + troop.Id;

        // For example, type "inf" with amount 5 shows the localized "troop_type_inf" text followed
        // by ": 5".
        _troopType.text = L10NUtils.Localize("troop_type_" + troop.Type) + ": " + amount;
        _troopName.text = L10NUtils.Localize("unit_TRINITY_UNIT_" + troop.Id);
        // Stats are concatenated as raw numbers, without number localization.
        _attack.text = string.Empty + ((AttackStats) troop.BattleStats).Attack;
        _armour.text = string.Empty + ((AttackStats) troop.BattleStats).Armour;
        _speed.text = string.Empty + ((AttackStats) troop.BattleStats).RoundedTravelSpeed + " / 100";
        _carry.text = string.Empty + ((AttackStats) troop.BattleStats).Carry;
        _size.text = string.Empty + troop.ArmyPoints;


        // Infantry, range and cavalry form a cycle in which each is good against one and poor
        // against another. Infantry beats cavalry, cavalry beats range and range beats infantry.
        // Types not listed keep their previous label text.
        switch (troop.Type)
        {
            case "inf":
                _good.text = L10NUtils.Localize("troop_type_cavalry");
                _poor.text = L10NUtils.Localize("troop_type_range");
                break;
            case "range":
                _good.text = L10NUtils.Localize("troop_type_inf");
                _poor.text = L10NUtils.Localize("troop_type_cavalry");
                break;
            case "cavalry":
                _good.text = L10NUtils.Localize("troop_type_range");
                _poor.text = L10NUtils.Localize("troop_type_inf");
                break;
            case "monster":
                _good.text = L10NUtils.Localize("troop_type_inf") + ", " + L10NUtils.Localize("troop_type_range") +
                          ", " + L10NUtils.Localize("troop_type_cavalry");
                _poor.text = L10NUtils.Localize("troop_type_monster_hunter");
                break;
            case "monster_hunter":
                _good.text = L10NUtils.Localize("troop_type_monster");
                _poor.text = "-";
                break;
            case "wagon":
                _good.text = "-";
                _poor.text = "-";
                break;
        }
    }

    public bool IsImageGrayScale()
    {
        return false;
    }

    public bool ShowCloseButton()
    {
        return true;
    }

    public string GetTexturePath()
    {
        return _imagePath;
    }

    public bool ShowImage()
    {
        return true;
    }

    public bool ShowGlow()
    {
        return true;
    }

    public float GetBgHeight()
    {
        return 0;
    }
}
