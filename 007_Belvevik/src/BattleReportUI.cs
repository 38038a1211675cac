/*
 * Shows one battle report: when opened it fetches the report by id from its mediator and fills
 * labels, the army displays, the result detail lines, a resources bar or tile bar, and a tab of
 * per-round battle text. ShowUI depends on InitUIFromCache having run first, because it reads the
 * mediator and the report id stored there. SetupData stores the report in _report and ends by
 * asking the mediator for opponent info. OnUpdateOpponmentInfo stores that info in _oppInfo, and
 * the view-on-map button uses it to close panels and move the world map. HideUI clears both
 * fields, and ReturnUIToCache unloads the atlas only when this class loaded it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Battles;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.BattleReport.Mediators;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using UnityEngine;

public class BattleReportUI : MediatedUi, IUIManaged
{
    [SerializeField]
    private GameObject _battleRatingGroup;

    [SerializeField]
    private UILabel _battleRatingChangeLabel;

    [SerializeField]
    private UILabel _playerAllianceLabel;

    [SerializeField]
    private UILabel _opponentAllianceLabel;

    [SerializeField]
    private BattleResultDetailWidget _resultDetail;

    [SerializeField]
    private UILabel _successiveAttackPenaltyLabel;

    [SerializeField]
    private UILabel _playerName;

    [SerializeField]
    private UILabel _opponentName;

    [SerializeField]
    private UILabel _resourceTitle;

    [SerializeField]
    private UILabel _playerLevel;

    [SerializeField]
    private UILabel _opponentLevel;

    [SerializeField]
    private BattleReportArmyDisplay _playerArmyDisplay;

    [SerializeField]
    private BattleReportArmyDisplay _opponentArmyDisplay;

    [SerializeField]
    private GameObject _opponentShieldedDisplay;

    [SerializeField]
    private UISprite _pveIcon;

    [SerializeField]
    private SigilSpriteController _opponentCrest;

    [SerializeField]
    private UIEventListener _closeButton;

    [SerializeField]
    private UIEventListener _viewOnMapButton;

    [SerializeField]
    private BattleReportResourcesWidget _resourcesBar;

    [SerializeField]
    private GameObject _counquerableTileBar;

    [SerializeField]
    private UILabel _counquerableTileResultText;

    [SerializeField]
    private UILabel _counquerableTileResultTitle;

    [SerializeField]
    private BattleReportResourceTarget _conquerableTileResourceLost;

    [SerializeField]
    private UIAtlas _mapAtlas;

    [SerializeField]
    private BattleSequenceManager _battleSequenceManager;

    [SerializeField]
    private RadioButton _summaryButton;

    [SerializeField]
    private RadioButton _sequenceButton;

    [SerializeField]
    private GameObject _summaryGroup;

    [SerializeField]
    private GameObject _sequenceGroup;

    [SerializeField]
    private UIDraggablePanel _sequenceDragPanel;

    [SerializeField]
    private GameObject _opponentPositionHolder;

    [SerializeField]
    private UILabel _opponentPositionLabel;

    [SerializeField]
    private TweenGroup _showHideTween;

    /// <summary>
    /// The base _mediator cast once to its concrete type, so ShowUI can call GetReport without
    /// casting.
    /// </summary>
    private BattleReportMediator _battleReportMediator;

    /// <summary>
    /// The id passed as args[0] to InitUIFromCache; ShowUI looks the report up by it.
    /// </summary>
    private string _battleReportId;

    private OnAnimationCompleted _callback;

    private IUIStateManager _stateManager;

    /// <summary>
    /// Set in SetupData and cleared in HideUI; while it is null, OnUpdateOpponmentInfo ignores
    /// incoming info.
    /// </summary>
    private BattleReport _report;

    /// <summary>
    /// Opponent details from OnUpdateOpponmentInfo; OnViewOnMapClick reads its Position.
    /// </summary>
    private KingdomInfo _oppInfo;

    public static readonly string RES_ID = "BattleReport";

    /// <summary>
    /// Compared against BattleType with Equals, so the match is exact and case-sensitive.
    /// </summary>
    private static readonly string PVE_BATTLE = "PVE";

    /// <summary>
    /// Returns the id of the side the player was not on: for an attacker that is DefenderId,
    /// otherwise AttackerId.
    /// </summary>
    private string OpponentUserId
    {
        get
        {
            return this._report.IsAttacker ? this._report.DefenderId : this._report.AttackerId;
        }
    }

    private bool IsPveReport
    {
        get
        {
            return this._report.BattleType.Equals(PVE_BATTLE);
        }
    }

    private bool HasCarryBonus
    {
        get
        {
            return this._report.IsWinner && this._report.IsAttacker;
        }
    }

    /// <summary>
    /// True only when the player attacked across realms and earned a positive XpBonus; SetupData
    /// then adds a red bonus line.
    /// </summary>
    private bool HasCrossRealmBonus
    {
        get
        {
            return this._report.IsAttacker && this._report.IsCrossRealm && this._report.XpBonus > 0;
        }
    }

    /// <summary>
    /// Passed to both army displays; it is either supplied by the caller or loaded from the asset
    /// bundle in InitUIFromCache.
    /// </summary>
    private UIAtlas _battleReportAtlas;

    /// <summary>
    /// When true, ReturnUIToCache unloads the atlas. It becomes false only when a caller supplies
    /// the atlas, and is reset to true on every return to the cache.
    /// </summary>
    private bool _atlasLoadedFromHere = true;

    protected override void Awoken()
    {
        // Each handler is removed before it is added, so repeated Awoken calls never leave a
        // handler subscribed twice.
        this._stateManager = ClientSingleton.Instance.UIStateManager;
        this._closeButton.onClick -= this.OnCloseClick;
        this._closeButton.onClick += this.OnCloseClick;
        this._viewOnMapButton.onClick -= this.OnViewOnMapClick;
        this._viewOnMapButton.onClick += this.OnViewOnMapClick;
        this._summaryButton.onStateChange -= this.TabChange;
        this._summaryButton.onStateChange += this.TabChange;
        this._sequenceButton.onStateChange -= this.TabChange;
        this._sequenceButton.onStateChange += this.TabChange;
    }

    private void TabChange(bool on, RadioButton button)
    {
        // Both radio buttons report changes; only the "on" event is handled, so the other button's
        // "off" event does not toggle the groups a second time.
        if(on)
        {
            if(button == this._summaryButton)
            {
                this._summaryGroup.SetActive(true);
                this._sequenceGroup.SetActive(false);
            }
            else if(button == this._sequenceButton)
            {
                this._summaryGroup.SetActive(false);
                this._sequenceGroup.SetActive(true);

                if(this._sequenceDragPanel != null)
                {
                    // The drag panel is reset each time the sequence tab opens, so the text starts
                    // at the top.
                    this._sequenceDragPanel.ResetPosition();
                }
            }
        }
    }

    private void OnCloseClick(GameObject go)
    {
        this._stateManager.HideUI(this.gameObject);
    }

    /// <summary>
    /// Hides every panel on the state manager's stack, then waits for the overlays to close before
    /// moving the map.
    /// </summary>
    private IEnumerator ShowOpponentOnWorldMapImpl(MapPoint oppLocation)
    {
        var ids = this._stateManager.GetStackPanelIds();

        for (int i = 0; i < ids.Count; i++)
        {
            this._stateManager.HideUI(this._stateManager.GetFromStack(ids[i]));
        }

        // The do-while yields at least one frame before checking, so hide requests made in the
        // loop above have a chance to take effect before the overlay count is read.
        do
        {
            yield return null;
        }
        while (this._stateManager.GetUIOverlayCount() > 0);

        ClientSingleton.ShowMapPoint(oppLocation);
    }

    private void OnViewOnMapClick(GameObject go)
    {
        // Runs on ClientSingleton.Instance rather than on this panel, because the coroutine hides
        // this panel itself. _oppInfo must already be set, and it is null again after HideUI.
        ClientSingleton.Instance.StartCoroutine(ShowOpponentOnWorldMapImpl(_oppInfo.Position));
    }

    public void OnUpdateOpponmentInfo(KingdomInfo info)
    {
        if (this._report == null)
        {
            return;
        }

        _oppInfo = info;
        // The map button is shown for any battle except PVE. For raids the next block narrows it
        // to positions in the player's own world.
        this._viewOnMapButton.gameObject.SetActive(!IsPveReport);

        bool isRaid = this._report.BattleType.Equals("RAID");
        this._opponentPositionHolder.SetActive(isRaid);

        if (isRaid)
        {
            this._viewOnMapButton.gameObject.SetActive(WorldMapService.IsTileInOurWorld(info.Position));

            this._opponentPositionLabel.text = info.Position.ToFancyString();
            // A raid position is drawn in red when the battle crossed realms, otherwise in white.
            this._opponentPositionLabel.color = this._report.IsCrossRealm ? Color.red : Color.white;
        }
    }

    public void InitUIFromCache(params object[] args)
    {
        // The mediator is created only once; later reuse from the cache keeps the existing one.
        if(this._mediator == null)
        {
            this._mediator = new BattleReportMediator(this);
            this._battleReportMediator = (BattleReportMediator)this._mediator;
        }

        if(args.Length > 0)
        {
            this._battleReportId = (string)args[0];

            // A second argument is an atlas owned by the caller. Clearing _atlasLoadedFromHere
            // stops ReturnUIToCache from unloading it.
            if(args.Length >= 2)
            {
                this._battleReportAtlas = (UIAtlas)args[1];
                this._atlasLoadedFromHere = false;
            }
        }

        if(this._atlasLoadedFromHere)
        {
            // When no atlas was supplied, it is loaded from the asset bundle and will be unloaded
            // in ReturnUIToCache.
            this._battleReportAtlas = (ClientSingleton.Instance.AssetBundleManager.LoadAsset("ngui_atlases/battle_report_atlas", typeof(UIAtlas)) as GameObject).GetComponent<UIAtlas>();
        }
    }

    public void ResetUI()
    {
        // Resets to the summary tab and clears the round list. The empty details list makes
        // SetDetails hide every result label.
        this._summaryButton.isChecked = true;
        this._sequenceButton.isChecked = false;
        this._battleSequenceManager.Clear();
        this._resultDetail.SetDetails(new List<BattleResultDetailWidget.TextData>());
    }

    public void ShowUI(OnAnimationCompleted callback)
    {
        this.ResetUI();
        this.SetupData(this._battleReportMediator.GetReport(_battleReportId));
        // OnAnimationCompleted and TweenGroup.AllTweensCompleted are different delegate types. A
        // new delegate is built from the callback's target and method so the tween can call it
        // when it finishes.
        this._showHideTween.onFinished = (TweenGroup.AllTweensCompleted)Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        this._showHideTween.Play(true);
    }

    public void HideUI(OnAnimationCompleted callback)
    {
        // Clearing these first makes a late OnUpdateOpponmentInfo call return early, and leaves
        // the map button without a position.
        this._report = null;
        this._oppInfo = null;
        this._showHideTween.onFinished = (TweenGroup.AllTweensCompleted)Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        this._showHideTween.Play(false);
    }

    public void ReturnUIToCache()
    {
        this.RemoveMediator();
        // The displays drop their atlas reference before it may be unloaded below.
        this._playerArmyDisplay.SetAtlas(null);
        this._opponentArmyDisplay.SetAtlas(null);
        if(this._atlasLoadedFromHere)
        {
            TextureManager.UnloadUIAtlas(this._battleReportAtlas);
        }

        this._atlasLoadedFromHere = true;
    }

    /// <summary>
    /// Builds the text for one round: one line per log item, joined by newlines with no newline
    /// after the last. The finalRound and playerWon parameters are not read.
    /// </summary>
    private string LogItemsToString(List<BattleLogItem> items, int finalRound, bool isPveBattle, bool playerStartedBattle, bool playerWon)
    {
        string ret = string.Empty;

        int numRounds = items.Count;
        int j = 0;
        foreach(var item in items)
        {
            string attackUnit = string.Empty;
            string defendUnit = string.Empty;
            string greenHexColor = Utilities.COLOR_KOTR_Green;
            string redHexColor = Utilities.COLOR_KOTR_Red;
            string yellowHexColor = Utilities.COLOR_KOTR_Yellow;
            string numberHexColor = Utilities.COLOR_KOTR_Yellow;

            string attackingName = string.Empty;
            string attackingAmount = string.Empty;
            string defendingAmount = string.Empty;
            string injuries = string.Empty;
            // An item counts as the player's hit when its attacker flag matches the player's role.
            // An attacking player owns items with IsAttacker set; a defending player owns items
            // without it.
            bool yourFirstHit = (playerStartedBattle && item.IsAttacker) || (!playerStartedBattle && !item.IsAttacker);
            // Shows the damage dealt and the remaining wall HP, floored at zero. For example,
            // TotalHp 500 and damage 620 give a remaining value of 0 rather than -120.
            string wallsStr = yellowHexColor + string.Format(L10NUtils.Localize("wall_hp_total"), item.TotalDamageApplied, Math.Max(0, item.TotalHp - item.TotalDamageApplied)) + Utilities.COLOR_End;

            if(yourFirstHit)
            {
                //player attacks first:
                attackingName = L10NUtils.Localize("battle_report_yours");
                // The player's numbers and units are green, the opponent's are red, and injuries
                // are yellow.
                attackingAmount = greenHexColor + item.AttackingAmount + Utilities.COLOR_End;
                defendingAmount = redHexColor + item.DefendingAmount + Utilities.COLOR_End;
                injuries = numberHexColor + item.InjuriesApplied + Utilities.COLOR_End;

                attackUnit = greenHexColor + L10NUtils.Localize("unit_TRINITY_UNIT_short_" + item.AttackingUnit) + Utilities.COLOR_End;
                if(isPveBattle)
                {
                    // In PVE battles the opponent's unit name uses the unit_ORC_short_ key prefix
                    // instead of unit_TRINITY_UNIT_short_.
                    defendUnit = redHexColor + L10NUtils.Localize("unit_ORC_short_" + item.DefendingUnit) + Utilities.COLOR_End;
                }
                else
                {
                    defendUnit = redHexColor + L10NUtils.Localize("unit_TRINITY_UNIT_short_" + item.DefendingUnit) + Utilities.COLOR_End;
                }
            }
            else
            {
                //opponent attacks first:
                attackingAmount = redHexColor + item.AttackingAmount + Utilities.COLOR_End;
                defendingAmount = greenHexColor + item.DefendingAmount + Utilities.COLOR_End;
                injuries = numberHexColor + item.InjuriesApplied + Utilities.COLOR_End;

                attackingName = L10NUtils.Localize("battle_report_theirs");
                defendUnit = greenHexColor + L10NUtils.Localize("unit_TRINITY_UNIT_short_" + item.DefendingUnit) + Utilities.COLOR_End;
                if(isPveBattle)
                {
                    attackUnit = redHexColor + L10NUtils.Localize("unit_ORC_short_" + item.AttackingUnit) + Utilities.COLOR_End;
                }
                else
                {
                    attackUnit = redHexColor + L10NUtils.Localize("unit_TRINITY_UNIT_short_" + item.AttackingUnit) + Utilities.COLOR_End;
                }
            }

            // Alternates 1, 2, 1, 2 by item index to choose between the two wall template keys.
            int randNum = (j % 2) + 1;

            string roundStr;
            // A DefendingUnit of 999 selects the walls template, which is filled with wallsStr
            // instead of a defending unit.
            if (item.DefendingUnit == 999)
            {
                roundStr = string.Format(L10NUtils.Localize("battle_report_sequence_walls_" + randNum), attackingName, attackingAmount, attackUnit, wallsStr);
            }
            else if (item.AttackingAmount > 0 && item.DefendingAmount > 0)
            {
                string stringVarName = "battle_report_sequence_simple";
                roundStr = string.Format(L10NUtils.Localize(stringVarName), attackingName, attackingAmount, attackUnit, defendingAmount, defendUnit, injuries);
            }
            else
            {
                roundStr = string.Format(L10NUtils.Localize("battle_report_sequence_simple_attack_remainder"), attackingName, attackUnit, defendUnit);
            }

            if(j < (numRounds - 1))
            {
                roundStr += "\n";
            }
            ret += roundStr;
            ++j;
        }

        return ret;
    }

    private void SetupData(BattleReport report)
    {
        // Also called by ShowUI; calling it again here keeps SetupData self-contained when used on
        // its own.
        this.ResetUI();
        this._report = report;

        if (report != null && report.BattleLog != null)
        {
            // Marks the report as viewed in PlayerPrefs under "BR_" plus the report id, and saves
            // right away.
            PlayerPrefs.SetString("BR_" + report.Id, "viewed");
            PlayerPrefs.Save();

            int numAttackerRounds = 0;
            List<BattleRound> attackRounds = null;
            // Battles key 0 holds the attack rounds and key 1 the defence rounds. A missing key or
            // a null list gives an empty array rather than an error.
            if (report.BattleLog.Battles.ContainsKey(0))
            {
                attackRounds = report.BattleLog.Battles[0];
                if (attackRounds != null)
                {
                    numAttackerRounds = attackRounds.Count;
                }
            }

            string[] attackRoundsStrArray = new string[numAttackerRounds];
            if(numAttackerRounds > 0)
            {
                for(int i = 0; i < numAttackerRounds; ++i)
                {
                    attackRoundsStrArray[i] = this.LogItemsToString(attackRounds[i].LogItems, numAttackerRounds, report.BattleType.Equals(PVE_BATTLE), report.IsAttacker, report.IsWinner);
                }
            }

            int numDefenderRounds = 0;
            List<BattleRound> defendRounds = null;
            if(report.BattleLog.Battles.ContainsKey(1))
            {
                defendRounds = report.BattleLog.Battles[1];
                if(defendRounds != null)
                {
                    numDefenderRounds = defendRounds.Count;
                }
            }

            string[] defendRoundsStrArray = new string[numDefenderRounds];
            if(numDefenderRounds > 0)
            {
                for(int i = 0; i < numDefenderRounds; ++i)
                {
                    defendRoundsStrArray[i] = this.LogItemsToString(defendRounds[i].LogItems, numDefenderRounds, report.BattleType.Equals(PVE_BATTLE), report.IsAttacker, report.IsWinner);
                }
            }

            // Both arrays go to the sequence manager, even when one or both are empty.
            this._battleSequenceManager.AddRounds(attackRoundsStrArray, defendRoundsStrArray);
        }

        if (report == null)
        {
            return;
        }

        // Both levels are hidden when either side's level is below 1, so one side's level is never
        // shown alone.
        if (report.AttackerLevel < 1 || report.DefenderLevel < 1)
        {
            this._playerLevel.gameObject.SetActive(false);
            this._opponentLevel.gameObject.SetActive(false);
        }
        else
        {
            this._playerLevel.gameObject.SetActive(true);
            this._opponentLevel.gameObject.SetActive(true);
            if (report.IsAttacker)
            {
                this._playerLevel.text = L10NUtils.LocalizeNumber(report.AttackerLevel);
                this._opponentLevel.text = L10NUtils.LocalizeNumber(report.DefenderLevel);
            }
            else
            {
                this._playerLevel.text = L10NUtils.LocalizeNumber(report.DefenderLevel);
                this._opponentLevel.text = L10NUtils.LocalizeNumber(report.AttackerLevel);
            }
        }

        if(!report.BattleType.Equals(PVE_BATTLE))
        {
            this._pveIcon.gameObject.SetActive(false);
            this._opponentCrest.gameObject.SetActive(true);
            this._opponentCrest.SetupSigilOwner(this.OpponentUserId, report.IsAttacker ? report.DefenderName : report.AttackerName, true);
        }
        else
        {
            this._opponentCrest.gameObject.SetActive(false);
            this._pveIcon.gameObject.SetActive(true);
        }

        // An attacking player sees "loot gained"; a defending player sees "loot lost".
        this._resourceTitle.text = L10NUtils.Localize(report.IsAttacker ? "battle_report_loot_gained" : "battle_report_loot_lost");

        this._playerAllianceLabel.gameObject.SetActive(false);
        this._opponentAllianceLabel.gameObject.SetActive(false);

        this._battleRatingGroup.SetActive(report.KeepAttacked);
        if(report.KeepAttacked)
        {
            // Non-negative deltas get an explicit plus sign: 12 shows as "+12" in green, 0 as "+0"
            // in white, and -5 as "-5" in red.
            this._battleRatingChangeLabel.text = report.BattleRatingDelta >= 0 ? "+" + L10NUtils.LocalizeNumber(report.BattleRatingDelta) : L10NUtils.LocalizeNumber(report.BattleRatingDelta);
            if(report.BattleRatingDelta > 0)
            {
                this._battleRatingChangeLabel.color = Utilities.KOTR_Green_Color;
            }
            else if(report.BattleRatingDelta < 0)
            {
                this._battleRatingChangeLabel.color = Utilities.KOTR_Red_Color;
            }
            else
            {
                this._battleRatingChangeLabel.color = Color.white;
            }
            
        }

        // A modifier below 1.0 is shown as a percentage change. For example, 0.75 gives (0.75 - 1)
        // * 100 = -25.
        this._successiveAttackPenaltyLabel.gameObject.SetActive(report.CooldownXPMod < 1.0f);
        if (report.CooldownXPMod < 1.0f)
        {
            this._successiveAttackPenaltyLabel.text = string.Format(L10NUtils.Localize("battle_report_successive_attacks"), L10NUtils.LocalizeNumber((report.CooldownXPMod - 1.0f) * 100.0f, 0));
            this._successiveAttackPenaltyLabel.color = Utilities.KOTR_Red_Color;
        }
        

        List<BattleResultDetailWidget.TextData> details = new List<BattleResultDetailWidget.TextData>();

        // The key is built from two parts. For example, a winning attacker gets
        // "battle_report_successful_attack" and a losing defender gets
        // "battle_report_failed_defence".
        string resultText = L10NUtils.Localize((report.IsWinner ? "battle_report_successful_" : "battle_report_failed_") + (report.IsAttacker ? "attack" : "defence"));
        Color resultColor = report.IsWinner ? Utilities.KOTR_Green_Color : Utilities.KOTR_Red_Color;
        details.Add(new BattleResultDetailWidget.TextData(resultText, resultColor));

        // Raids add a second line. The wording depends on role, outcome and whether the keep was
        // attacked, and the district count is shown only when the keep was not involved (plus the
        // winning-attacker case).
        if(report.BattleType.Equals("RAID"))
        {
            var deet = new BattleResultDetailWidget.TextData();
            if(report.IsAttacker)
            {
                if(!report.IsWinner)
                {
                    deet.textValue = L10NUtils.Localize("battle_report_no_districts_defeated");
                }
                else if(report.KeepAttacked)
                {
                    deet.textValue = string.Format(L10NUtils.Localize("battle_report_successful_keep_attack"));
                }
                else
                {
                    deet.textValue = string.Format(L10NUtils.Localize("battle_report_n_districts_defeated"), L10NUtils.LocalizeNumber(report.DistrictsAttacked));
                }
            }
            else
            {
                if(report.IsWinner)
                {
                    if(!report.KeepAttacked)
                    {
                        deet.textValue = string.Format(L10NUtils.Localize("battle_report_n_districts_defended"), L10NUtils.LocalizeNumber(report.DistrictsAttacked));
                    }
                    else
                    {
                        deet.textValue = L10NUtils.Localize("battle_report_keep_defended");
                    }
                }
                else
                {
                    if(!report.KeepAttacked)
                    {
                        deet.textValue = string.Format(L10NUtils.Localize("battle_report_n_districts_defeated"), L10NUtils.LocalizeNumber(report.DistrictsAttacked));
                    }
                    else
                    {
                        deet.textValue = L10NUtils.Localize("battle_report_keep_lost");
                    }
                }
            }

            details.Add(deet);
        }

        //add extra text if cross realm attack by the player
        if(this.HasCrossRealmBonus)
        { 
            string bonusText = string.Format(L10NUtils.Localize("battle_report_successful_crossrealm_attack"), L10NUtils.LocalizeNumber((int)Utilities.Round(this._report.XpBonus)));
            var deet = new BattleResultDetailWidget.TextData(bonusText, Utilities.KOTR_Red_Color);
            details.Add(deet);
        }

        this._resultDetail.SetDetails(details);

        this._playerName.text = report.IsAttacker ? report.AttackerName : report.DefenderName;
        this._opponentName.text = report.IsAttacker ? report.DefenderName : report.AttackerName;

        // Commanders and troops are chosen by the player's role, so "my" side is the attackers
        // when the player attacked.
        Dictionary<int, BattleCommander> myCommanders = report.IsAttacker ? report.AttackingCommanders : report.DefendingCommanders;
        Dictionary<int, BattleCommander> theirCommanders = report.IsAttacker ? report.DefendingCommanders : report.AttackingCommanders;

        if (myCommanders.Count > 0)
        {
            this._playerArmyDisplay.gameObject.SetActive(true);
            this._playerArmyDisplay.SetData(this._battleReportAtlas, myCommanders, report.IsAttacker ? report.AttackingTroops : report.DefendingTroops, true, report.CooldownXPMod, false);
        }
        else
        {
            this._playerArmyDisplay.gameObject.SetActive(false);
        }

        // PVE opponents are always shown, and always use DefendingTroops with the last flag set to
        // true. With no commanders and no PVE, the shield marker appears if the defender was
        // shielded.
        if (theirCommanders.Count > 0 || report.BattleType.Equals(PVE_BATTLE))
        {
            this._opponentArmyDisplay.gameObject.SetActive(true);
            this._opponentShieldedDisplay.SetActive(false);
            if(!report.BattleType.Equals(PVE_BATTLE))
            {
                this._opponentArmyDisplay.SetData(this._battleReportAtlas, theirCommanders, report.IsAttacker ? report.DefendingTroops : report.AttackingTroops, false, report.CooldownXPMod, false);
            }
            else
            {
                this._opponentArmyDisplay.SetData(this._battleReportAtlas, theirCommanders, report.DefendingTroops, false, report.CooldownXPMod, true);
            }
        }
        else
        {
            this._opponentArmyDisplay.gameObject.SetActive(false);
            this._opponentShieldedDisplay.SetActive(report.IsDefenderShielded);
        }

        // Overrides the opponent army visibility set above for every battle type. Raids and
        // resource tiles show resources; PVE shows resources with a fixed opponent name; any other
        // type shows the conquerable tile bar with a result text chosen by role and outcome.
        bool showResources = false;
        if (report.BattleType == "RAID" || report.BattleType.Equals("RESOURCE_TILE"))
        {
            showResources = true;
            this._opponentArmyDisplay.gameObject.SetActive(theirCommanders.Count > 0);
        }
        else if(report.BattleType.Equals(PVE_BATTLE))
        {
            showResources = true;
            this._opponentName.text = L10NUtils.Localize("send_attack_pve_name");
            this._opponentArmyDisplay.gameObject.SetActive(true);
        }
        else
        {
            this._opponentArmyDisplay.gameObject.SetActive(theirCommanders.Count > 0);

            this._counquerableTileResultText.text = L10NUtils.Localize(report.IsAttacker ? report.IsWinner ? "battle_report_conqurable_tile_successful_attack" : "battle_report_conqurable_tile_failed_attack" : report.IsWinner ? "battle_report_conqurable_tile_successful_defense" : "battle_report_conqurable_tile_failed_defense");
        }

        // The resources bar and the tile bar are mutually exclusive.
        this._resourcesBar.gameObject.SetActive(showResources);
        this._counquerableTileBar.SetActive(!showResources);

        if (showResources)
        {
            var isPVE = report.BattleType.Equals(PVE_BATTLE);

            // Bonuses count only for the attacker. For example, Silver 100 with SilverBonus 20
            // gives 120 to an attacker and 100 to a defender. The first argument is true for PVE,
            // keep attacks, or, for every resource except silver, when its production district was
            // targeted.
            BattleReportResourceData silver = new BattleReportResourceData(isPVE || report.KeepAttacked, report.Spoils.Silver + (report.IsAttacker ? report.Spoils.SilverBonus : 0), report.IsWinner);
            BattleReportResourceData timber = new BattleReportResourceData(isPVE || report.KeepAttacked || report.TargetedDistricts.Contains(Utilities.DISTRICT_TIMBER_PRODUCTION), report.Spoils.Timber + (report.IsAttacker ? report.Spoils.TimberBonus : 0), report.IsWinner);
            BattleReportResourceData stone = new BattleReportResourceData(isPVE || report.KeepAttacked || report.TargetedDistricts.Contains(Utilities.DISTRICT_STONE_PRODUCTION), report.Spoils.Stone + (report.IsAttacker ? report.Spoils.StoneBonus : 0), report.IsWinner);
            BattleReportResourceData iron = new BattleReportResourceData(isPVE || report.KeepAttacked || report.TargetedDistricts.Contains(Utilities.DISTRICT_ORE_PRODUCTION), report.Spoils.Ore + (report.IsAttacker ? report.Spoils.OreBonus : 0), report.IsWinner);
            BattleReportResourceData food = new BattleReportResourceData(isPVE || report.KeepAttacked || report.TargetedDistricts.Contains(Utilities.DISTRICT_FOOD_PRODUCTION), report.Spoils.Food + (report.IsAttacker ? report.Spoils.FoodBonus : 0), report.IsWinner);
            this._resourcesBar.SetupResources(
                silver,
                timber,
                stone,
                iron,
                food);
        }

        (this._mediator as BattleReportMediator).GetOpponmentInfo(this.OpponentUserId);
    }
}
