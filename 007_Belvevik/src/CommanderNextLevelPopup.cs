/*
 * Previews a commander's next level: what it unlocks, the experience progress toward it, and a
 * premium button that buys it outright. SetData receives the commander in args[1] and takes the
 * level after the current one from the commander's level list. It fills fixed arrays of labels and
 * sprites in a set order, army points first, then slots, then each newly allowed troop, and hides
 * the leftover slots. The purchase button goes through the mediator created in Awoken and stays
 * locked until the level-up cost reports that the experience threshold is met. Update sizes the
 * two divider sprites around a label every frame.
 */
using Belvevik;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.UI;
using Belvevik.Kotr.Services;
using Belvevik.StateManager.API;
using System.Collections.Generic;
using UnityEngine;

/**************************************************************
 * CommanderNextLevelPopup
 *************************************************************/
public class CommanderNextLevelPopup : MediatedUi, IPopupWidget
{
    [SerializeField]
    private UILabel _commanderName;
    [SerializeField]
    private UILabel _commanderLevel;
    [SerializeField]
    private UILabel _nextLevelProgressText;
    [SerializeField]
    private SimpleProgressBar _nextLevelProgressBar;
    [SerializeField]
    private UILabel[] _unlockLabels;
    [SerializeField]
    private UISprite[] _commanderSprites;
    [SerializeField]
    private UISprite[] _troopSprites;
    [SerializeField]
    private GameObject _cutoffPointHolder;
    [SerializeField]
    private UILabel _requiresXPLabel;
    [SerializeField]
    private UILabel _requiresXPLabel2;
    [SerializeField]
    private UILabel _resizeLabel;
    [SerializeField]
    private UISprite _divLeft;
    [SerializeField]
    private UISprite _divRight;

    private PremiumButton _purchaseButton;

    private string _imagePath;
    private int _commanderId;

    private IUIStateManager _stateManager;

    private string GetUnitName(int id)
    {
        return L10NUtils.Localize("unit_TRINITY_UNIT_short_"+id);
    }

    /// <summary>
    /// Creates the mediator and caches the UI state manager before any click can reach
    /// HandlePurchaseClick.
    /// </summary>
    protected override void Awoken()
    {
        _mediator = new CommanderNextLevelPopupMediator();
        _stateManager = ClientSingleton.Instance.UIStateManager;
    }

    /// <summary>
    /// Asks the mediator to buy the next level for the commander shown, then hides the popup frame
    /// (the parent object).
    /// </summary>
    private void HandlePurchaseClick(GameObject go)
    {
        (_mediator as CommanderNextLevelPopupMediator).PurchaseNextLevel(_commanderId);
        _stateManager.HideUI(transform.parent.gameObject);
    }

    /// <summary>
    /// Each divider gets half of what is left of a 410-unit span after the label's printed width,
    /// rounded up. For example, a 110-wide label gives ceil(150) = 150 for each side. The sizing
    /// waits until the label has a font.
    /// </summary>
    void Update()
    {
        if(_resizeLabel.font != null)
        {
            float size = _resizeLabel.CalculatePrintedSize(_resizeLabel.text).x;
            _divLeft.width = Mathf.CeilToInt((410 - size) * 0.5f);
            _divRight.width = Mathf.CeilToInt((410 - size) * 0.5f);
        }
    }

    public void SetData(params object[] args)
    {
        var commander = (CommanderData)args[1];
        _commanderId = commander.Id;

        // The premium button is created from a prefab under this popup and placed at a fixed local
        // position.
        _purchaseButton = Belvevik.Shared.Utility.Utilities.InstantiatePrefab("PremiumButtonWidget", gameObject, true).GetComponent<PremiumButton>();
        _purchaseButton.transform.localPosition = new Vector2(318, -175);
        _purchaseButton.OnClick += HandlePurchaseClick;

        // Puts the cutoff marker at the threshold fraction of the bar's full length. For example,
        // MaxSize 400 and threshold 0.25 place it 100 units right of the bar's origin, and the
        // label reads 25.
        _cutoffPointHolder.transform.localPosition = _nextLevelProgressBar.transform.localPosition + new Vector3(_nextLevelProgressBar.MaxSize * ServerConfig.StaticModel.MilitaryConfig.ExpPurchaseThreshold, 0, 0);
        _requiresXPLabel2.text = string.Format(L10NUtils.Localize("commander_level_speedup_threshold"), (int)(ServerConfig.StaticModel.MilitaryConfig.ExpPurchaseThreshold * 100));
        // The cutoff marker and the requirement label show only while the threshold is not met,
        // matching the button's locked state.
        _cutoffPointHolder.SetActive(!commander.Commander.LevelupCost.IsThresholdMet);
        _requiresXPLabel.text = string.Format(L10NUtils.Localize("next_level_popup_requires_min"), (int)(ServerConfig.StaticModel.MilitaryConfig.ExpPurchaseThreshold * 100));
        _requiresXPLabel.gameObject.SetActive(!commander.Commander.LevelupCost.IsThresholdMet);

        _purchaseButton.PremiumButtonType = PremiumButton.ButtonType.Speedup;
        _purchaseButton.IsLocked = !commander.Commander.LevelupCost.IsThresholdMet;
        _purchaseButton.PremiumValue = commander.Commander.LevelupCost.Cost;

        _imagePath = "commanderImages/commander_fullsize_" + commander.Id;
        // The level shown is the next one, which is the current id plus one.
        _commanderLevel.text = L10NUtils.LocalizeNumber(commander.Level.Id+1);
        _commanderName.text = L10NUtils.Localize("commander_name_CMD_"+commander.Id);

        List<int> unlocks = new List<int>();

        CommanderLevel current = commander.Level;
        // Takes the entry after the current level, so the current level must not be the last one
        // in the list.
        CommanderLevel next = commander.GetCommanderLevels()[commander.GetCommanderLevels().IndexOf(commander.Level) + 1];

        int newArmyPoints = next.ArmyPoints - current.ArmyPoints;
        int newSlots = next.Slots - current.Slots;

        foreach (int unit in next.TroopRestrictions)
        {
            if(!current.TroopRestrictions.Contains(unit))
                unlocks.Add(unit);
        }

        // Position of the next free row. The arrays of labels, commander sprites and troop sprites
        // are indexed together, so each array needs at least as many entries as the rows used.
        int labelIndex = 0;

        // A row appears only for a positive gain, so a level that adds no army points or no slots
        // uses no row for it.
        if(newArmyPoints > 0)
        {
            _unlockLabels[labelIndex].gameObject.SetActive(true);
            _unlockLabels[labelIndex].text = string.Format(L10NUtils.Localize("commander_level_up_points"), newArmyPoints);
            _commanderSprites[labelIndex].gameObject.SetActive(true);
            _troopSprites[labelIndex].gameObject.SetActive(false);
            labelIndex++;
        }

        if(newSlots > 0)
        {
            _unlockLabels[labelIndex].gameObject.SetActive(true);
            _unlockLabels[labelIndex].text = string.Format(L10NUtils.Localize("commander_level_up_slots"), newSlots);
            _commanderSprites[labelIndex].gameObject.SetActive(true);
            _troopSprites[labelIndex].gameObject.SetActive(false);
            labelIndex++;
        }

        // Troop rows show the troop sprite in place of the commander sprite.
        foreach (int unit in unlocks)
        {
            _unlockLabels[labelIndex].gameObject.SetActive(true);
            _unlockLabels[labelIndex].text = string.Format(L10NUtils.Localize("commander_level_up_troop_label"), GetUnitName(unit));
            _commanderSprites[labelIndex].gameObject.SetActive(false);
            _troopSprites[labelIndex].gameObject.SetActive(true);
            labelIndex++;
        }

        // Hides every row after the last one filled, which clears anything left over from earlier
        // data.
        for(; labelIndex < _unlockLabels.Length; labelIndex++)
        {
             _unlockLabels[labelIndex].gameObject.SetActive(false);
            _commanderSprites[labelIndex].gameObject.SetActive(false);
            _troopSprites[labelIndex].gameObject.SetActive(false);
        }

        if(commander.NextLevel.RequiredExp == 0) 
        {
            _nextLevelProgressBar.Progress = 0;
        }
        else 
        {
            // Progress is the experience gained since the current level divided by the span to the
            // next level. For example, at level 1000, next 1500 and experience 1200, the bar is
            // 200/500 = 0.4.
            _nextLevelProgressBar.Progress = (float)(commander.Commander.Exp - commander.Level.RequiredExp) / (float)(next.RequiredExp - commander.Level.RequiredExp);
        }

        // The text shows the same two numbers as the bar, experience gained and span, such as 200
        // and 500.
        _nextLevelProgressText.text = string.Format(L10NUtils.Localize("commander_next_level_max"),
            commander.Commander.Exp - current.RequiredExp,
            next.RequiredExp - current.RequiredExp);
    }

    private GameObject CreateEmptyGameObject(GameObject parent)
    {
        return new GameObject()
        {
            transform =
            {
                parent = parent.transform,
                localPosition = Vector3.zero,
                localScale = Vector3.one
            }
        };
    }

    #region Implementations of IPopupWidget
    public bool IsImageGrayScale()
    {
        return false;
    }

    public bool ShowCloseButton()
    {
        return true;
    }

    public bool ShowImage()
    {
        return true;
    }

    public bool ShowGlow()
    {
        return true;
    }

    public string GetTexturePath()
    {
        return _imagePath;
    }

    public float GetBgHeight()
    {
        return 0f;
    }
    #endregion
}
