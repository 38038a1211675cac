/*
 * Drives one row of a commander status list: a localized state label, the target's name with an
 * icon or sigil, a progress bar, and view-on-map and recall buttons. SetData picks a layout from
 * the commander state and remembers the data. UpdateData feeds progress separately, and
 * UpdateWithKingdomInfo later fills in the opposing kingdom's name and sigil. When a layout finds
 * the target unknown, it schedules onRefreshNeeded one second later so the owner can supply fresh
 * data. The view-on-map button hides stacked panels, waits for overlays to close, then centres the
 * map on the commander or tracks its path.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Services;
using Belvevik.Lumberjack;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utility = Belvevik.Shared.Utility.Utilities;

/// <summary>
/// Widget for showing the status of an active commander 
/// </summary>
public class CommanderTargetInfo : MonoBehaviour
{
    [SerializeField] private UILabel _stateLabel;
    [SerializeField] private UILabel _name;
    [SerializeField] private SimpleProgressBar _progressBar;
    [SerializeField] private UISprite _icon;
    [SerializeField] private SigilSpriteController _sigil;
    [SerializeField] private UILabel _progressText;
    [SerializeField] private UIEventListener _viewOnMapButton;
    [SerializeField] private UIEventListener _recallButton;
    /// <summary>
    /// These three colours tint the progress bar per state; the *TextColor fields that follow tint
    /// the target name instead.
    /// </summary>
    [SerializeField] private Color _attackingColor;
    [SerializeField] private Color _returningColor;
    [SerializeField] private Color _gatheringColor;
    [SerializeField] private Color _holdingTextColor;
    [SerializeField] private Color _gatheringTextColor;
    [SerializeField] private Color _attackingTextColor;
    [SerializeField] private Color _returningTextColor;

    /// <summary>
    /// The last status given to SetData, read later by the view-on-map coroutine, by the
    /// unknown-target checks and by UpdateWithKingdomInfo for the user id.
    /// </summary>
    private CommanderStatusData _data;
    private IUIStateManager _stateManager;

    /// <summary>
    /// True if the widget knows what it's attacking (sigil).
    /// </summary>
    private bool _gotInfoYet = false;

    /// <summary>
    /// Raised with this widget's GameObject one second after a layout could not identify its
    /// target.
    /// </summary>
    public UIEventListener.VoidDelegate onRefreshNeeded;

    /// <summary>
    /// The {0} in these formats is filled with an enum name: lower-cased for resource and PvE
    /// icons, as-is for the state label.
    /// </summary>
    private static readonly string GATHERING_ICON_PREFIX = "icon-roster_resource-{0}";
    private static readonly string PVE_ICON_PREFIX = "pve_icon_{0}";
    private static readonly string SHRINE_LOC_KEY = "shrine_title_{0}";
    private static readonly string SHRINE_ICON = "icon_28px_shrines";
    private static readonly string REALM_TOWER_ICON = "badge_tower";
    private static readonly string COMMANDER_STATE_LOC_KEY = "commander_states_label_{0}";
    private static readonly string RES_TILE_LOC_KEY = "resource_tile_{0}";

    /// <summary>
    /// Set only by the gathering and holding layouts; the view-on-map coroutine centres on it for
    /// those two states.
    /// </summary>
    private MapPoint _pos;

    /// <summary>
    /// Starts as TRAVELLING, the enum's zero value, until SetData picks a layout.
    /// </summary>
    private State _state;
    private enum State {
        TRAVELLING,
        RETURNING,
        GATHERING,
        HOLDING
    }

    /// <summary>
    /// Called by name through Invoke, so renaming it silently stops the delayed refresh.
    /// </summary>
    private void NotifyRefreshNeeded()
    {
        if (onRefreshNeeded != null)
        {
            onRefreshNeeded(this.gameObject);
        }
    }

    public UIEventListener GetRecallEventListener()
    {
        return _recallButton;
    }

    /// <summary>
    /// Lets the owner read or force the kingdom-info flag; this is the only way it can become true
    /// while holding, since UpdateWithKingdomInfo returns early in that state.
    /// </summary>
    public bool HasInfoYet { 
        get { 
            return _gotInfoYet;
        }
        set {
            _gotInfoYet = value;
        }
    } 

    private void Awake()
    {
        // The state manager is cached once here and used by every later view-on-map click.
        _stateManager = ClientSingleton.Instance.UIStateManager;

        // Remove-then-add keeps a single click handler.
        _viewOnMapButton.onClick -= OnViewClick;
        _viewOnMapButton.onClick += OnViewClick;
    }

    private void OnViewClick(GameObject go)
    {
        // The coroutine runs on the client singleton instead of this widget, so it keeps going if
        // this widget's GameObject is deactivated while the panels hide.
        ClientSingleton.Instance.StartCoroutine(HideAllUI());
    }

    private IEnumerator HideAllUI()
    {
        // Every panel currently on the UI stack is hidden, one by one, before the map is shown.
        List<string> ids = _stateManager.GetStackPanelIds();

        foreach (string id in ids)
        {
            _stateManager.HideUI(_stateManager.GetFromStack(id));
        }

        // The do-while always waits at least one frame, then keeps waiting until no overlay
        // remains, so the map move happens after the UI has closed.
        do
        {
            yield return null;
        } while (_stateManager.GetUIOverlayCount() > 0);

        // The commander state is read at the end of the wait, so a SetData call made meanwhile
        // decides which branch runs.
        if (_data.commanderData.Commander.State == CommanderState.HOLDING
            || _data.commanderData.Commander.State == CommanderState.GATHERING)
        {
            ClientSingleton.ShowMapPoint(_pos);
        } else {
            // Moving commanders are followed along the path stored under their id and current
            // state, starting from the nearest point they are travelling through.
            ClientSingleton.TrackOnPath(CommanderService.GetPathHash(_data.commanderData.Commander.Id,
                _data.commanderData.Commander.State),
            _data.commanderData.Commander.NearestTravelingPoint());
        }
    }

    public void SetData(CommanderStatusData data, CommanderState state)
    {
        try {

        // The info flag resets when there was no earlier data or the state differs from the last
        // commander's state. This lets the holding layout blank a stale name and makes
        // UpdateWithKingdomInfo deliver the opponent again.
        if (_data == null || _data.commanderData == null || _data.commanderData.Commander.State != state) {
            _gotInfoYet = false;
        }

        _data = data;

        // The enum name is used unchanged, so ATTACKING looks up
        // "commander_states_label_ATTACKING".
        _stateLabel.text = L10NUtils.Localize(string.Format(COMMANDER_STATE_LOC_KEY, state.ToString()));

        // TRAVELLING and ATTACKING share one layout. Any other state leaves the previous layout in
        // place.
        if (state == CommanderState.TRAVELLING
            || state == CommanderState.ATTACKING)
        {
            SetForTravelling(data, state);
        }
        else if (state == CommanderState.RETURNING)
        {
            SetForReturning(data, state);
        }
        else if (state == CommanderState.GATHERING)
        {
            SetForGathering(data, state);
        }
        else if (state == CommanderState.HOLDING)
        {
            SetForHolding(data, state);
        }
        
        } catch (Exception e) {
            // A failure in any layout is only logged by message and not rethrown, so the widget
            // keeps whatever fields were already set.
            Logger.LogUi(LogLevel.ERROR, "CommanderTargetInfo:SetData : " + e.Message);
        }
    }

    /// <summary>
    /// Travelling and attacking commanders get the attack colours and a recall button. The target
    /// is then shown as a PvE icon, a resource tile or an opponent sigil, chosen in that order.
    /// </summary>
    private void SetForTravelling(CommanderStatusData data, CommanderState state)
    {
        _state = State.TRAVELLING;

        _stateLabel.color = Color.white;
        _progressBar.gameObject.SetActive(true);
        _progressBar.SetSpriteColor(_attackingColor);
        _name.color = _attackingTextColor;
        _recallButton.gameObject.SetActive(true);

        // BattleType is compared as a string here, while the resource check below also accepts the
        // deployment type.
        if (data.commanderData.PendingBattle.BattleType.Equals("PVE"))
        {
            _name.text = L10NUtils.Localize("pve_name");
            _sigil.gameObject.SetActive(false);
            _viewOnMapButton.gameObject.SetActive(true);
            _icon.gameObject.SetActive(true);
            Utility.ChangeSprite(_icon, string.Format(PVE_ICON_PREFIX, data.pveTarget.ResourceType.ToString().ToLower()));
        }
        else if (data.commanderData.PendingBattle.BattleType.Equals("RESOURCE_TILE")
            || data.commanderData.Commander.DeploymentData.DeploymentType == BType.RESOURCE_TILE)
        {
            if (data.commanderData.ConqueredTile == null) {
                // _data already points at the same object as data here, because SetData assigns it
                // before choosing a layout.
                if (!_data.dontClearForUnknown) {
                    _icon.gameObject.SetActive(false);
                    _name.text = string.Empty;
                    _sigil.gameObject.SetActive(false);
                    _viewOnMapButton.gameObject.SetActive(true);
                    _viewOnMapButton.enabled = true;

                    // Each call while the tile is unknown schedules another delayed refresh
                    // request.
                    Invoke ("NotifyRefreshNeeded", 1f);
                }
            } else {
                SetGatheringInfo(data.commanderData.ConqueredTile.GetConquerableTileDescriptor<ResourceTileDescriptor>().Resource);
                _sigil.gameObject.SetActive(false);
                _viewOnMapButton.gameObject.SetActive(true);
                _icon.gameObject.SetActive(true);
            }
        }
        else
        {
            _icon.gameObject.SetActive(false);
            _viewOnMapButton.gameObject.SetActive(true);
            // For player targets the listener stays visible but switched off until
            // UpdateWithKingdomInfo turns it back on along with the opponent's name.
            _viewOnMapButton.enabled = false;
            _sigil.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Returning commanders hide the recall button. When a battle report exists, its battle type
    /// picks the target display. Otherwise the deployment type picks it, and anything unrecognised
    /// clears the row and requests a refresh.
    /// </summary>
    private void SetForReturning(CommanderStatusData data, CommanderState state)
    {
        _state = State.RETURNING;

        _stateLabel.color = Color.white;
        _progressBar.gameObject.SetActive(true);
        _progressBar.SetSpriteColor(_returningColor);
       
        _viewOnMapButton.gameObject.SetActive(true);
        _recallButton.gameObject.SetActive(false);
        _name.color = _returningTextColor;

        if (data.report != null)
        {
            if (data.report.BattleType.Equals("PVE"))
            {
                _name.text = L10NUtils.Localize("pve_name");
                _sigil.gameObject.SetActive(false);
                _icon.gameObject.SetActive(true);
                // Without a PvE target, the icon falls back to the fixed "pve_icon_timber" sprite.
                if (data.pveTarget!=null)
                { Utility.ChangeSprite(_icon, string.Format(PVE_ICON_PREFIX, data.pveTarget.ResourceType.ToString().ToLower())); }
                else
                { Utility.ChangeSprite(_icon, "pve_icon_timber"); }
            }
            else if (data.report.BattleType.Equals("RESOURCE_TILE"))
            {
                if (data.commanderData.ConqueredTile == null) {
                    if (!_data.dontClearForUnknown) {
                        _icon.gameObject.SetActive(false);
                        _name.text = string.Empty;
                        _sigil.gameObject.SetActive(false);
                        _viewOnMapButton.gameObject.SetActive(true);
                        _viewOnMapButton.enabled = true;

                        Invoke ("NotifyRefreshNeeded", 1f);
                    }
                } else {
                    SetGatheringInfo(data.commanderData.ConqueredTile.GetConquerableTileDescriptor<ResourceTileDescriptor>().Resource);
                    _sigil.gameObject.SetActive(false);
                    _icon.gameObject.SetActive(true);
                }
            }
            else
            {
                _icon.gameObject.SetActive(false);
                _viewOnMapButton.gameObject.SetActive(true);
                _viewOnMapButton.enabled = false;
                _sigil.gameObject.SetActive(true);
            }
        }
        else if (data.commanderData.Commander.DeploymentData.DeploymentType == BType.RESOURCE_TILE
            && data.commanderData.ConqueredTile != null)
        {
            SetGatheringInfo(data.commanderData.ConqueredTile.GetConquerableTileDescriptor<ResourceTileDescriptor>().Resource);
            _sigil.gameObject.SetActive(false);
            _icon.gameObject.SetActive(true);
        }
        else if (data.commanderData.Commander.DeploymentData.DeploymentType == BType.PVE)
        {
            _name.text = L10NUtils.Localize("pve_name");
            _sigil.gameObject.SetActive(false);
            _icon.gameObject.SetActive(true);
            if (data.pveTarget!=null)
            { Utility.ChangeSprite(_icon, string.Format(PVE_ICON_PREFIX, data.pveTarget.ResourceType.ToString().ToLower())); }
            else
            { Utility.ChangeSprite(_icon, "pve_icon_timber"); }
        }
        else if (data.commanderData.Commander.DeploymentData.DeploymentType == BType.RAID)
        {
            _icon.gameObject.SetActive(false);
            _viewOnMapButton.gameObject.SetActive(true);
            _viewOnMapButton.enabled = false;
            _sigil.gameObject.SetActive(true);
        }
        else
        {
            // With dontClearForUnknown set, the unknown case leaves the previous name and icon in
            // place and requests no refresh.
            if (!_data.dontClearForUnknown) {
                _name.text = string.Empty;
                _name.color = _returningTextColor;
                _sigil.gameObject.SetActive(false);
                _icon.gameObject.SetActive(false);

                Invoke ("NotifyRefreshNeeded", 1f);
            }
        }
    }

    /// <summary>
    /// Gathering always shows the resource of the conquered tile, so ConqueredTile is read without
    /// a check here.
    /// </summary>
    private void SetForGathering(CommanderStatusData data, CommanderState state)
    {
        _state = State.GATHERING;
        // The gathering and holding states store _pos, which the view-on-map path uses for stationary
        // commanders.
        _pos = data.commanderData.Location;

        _stateLabel.color = Color.white;
        _progressBar.gameObject.SetActive(true);
        _progressBar.SetSpriteColor(_gatheringColor);

        SetGatheringInfo(data.commanderData.ConqueredTile.GetConquerableTileDescriptor<ResourceTileDescriptor>().Resource);

        // The sigil sprite is released before the sigil is hidden, since this layout never shows
        // it.
        _sigil.ReleaseSprite();
        _sigil.gameObject.SetActive(false);
        _icon.gameObject.SetActive(true);

        _recallButton.gameObject.SetActive(true);
        _viewOnMapButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// One lower-cased enum name builds both the localization key and the icon sprite name, and the
    /// resource's own colour tints the name.
    /// </summary>
    private void SetGatheringInfo(ResourceTypes type)
    {
        string resName = type.ToString().ToLower();


        _name.text = L10NUtils.Localize(string.Format(RES_TILE_LOC_KEY, resName));
        _name.color = Utility.GetResourceColor(type);
        Utility.ChangeSprite(_icon, string.Format(GATHERING_ICON_PREFIX, resName));
    }

    private void SetForHolding(CommanderStatusData data, CommanderState state)
    {
        _state = State.HOLDING;
        _pos = data.commanderData.Location;

        _stateLabel.color = Color.gray;
        _progressBar.gameObject.SetActive(false);
        // A name already filled in while in this state survives later calls; it is blanked only
        // while the info flag is false.
        if (!_gotInfoYet) {
            _name.text = string.Empty;
        }
        _name.color = _holdingTextColor;
        _sigil.ReleaseSprite();
        _sigil.gameObject.SetActive(false);
        _icon.gameObject.SetActive(true);
        // Holding always shows the shrine icon, whatever the target is.
        Utility.ChangeSprite(_icon, SHRINE_ICON);
        _recallButton.gameObject.SetActive(true);
        _viewOnMapButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Ignored for holding and gathering, whose rows show no opponent. Otherwise it marks the info
    /// as received, shows the opponent's name and sigil using the stored user id, and re-enables
    /// the view listener.
    /// </summary>
    public void UpdateWithKingdomInfo(KingdomInfo oppInfo)
    {
        if (_state == State.HOLDING
            || _state == State.GATHERING)
        {
            return;
        }

        _gotInfoYet = true;
        _name.gameObject.SetActive(true);
        _name.text = oppInfo.Name;
        _sigil.gameObject.SetActive(true);
        _sigil.SetupSigilOwner(_data.userId, oppInfo.Name, true);
        _viewOnMapButton.enabled = true;
    }

    public void UpdateData(float progress, string progressText)
    {
        // Progress goes straight to the bar; no range is enforced here.
        _progressBar.Progress = progress;
        _progressText.text = progressText;
    }
}
