/*
 * Shows up to eight realm gates, two on each side, and turns a click on one into a confirmed move
 * to another realm. OnRealmChanged receives three gate bit masks and passes them to
 * ShowGatesAsOpen, which switches each gate's clickable, gap, blue and red objects on or off.
 * GateClicked maps the clicked object to one gate flag, asks the RealmGatesMediator built in Start
 * for the region and rough tile beyond that gate, stores both, and opens a yes/no alert.
 * ChangeRealmDialogCallback later reads that stored tile and hands it to the scene's
 * WorldMapManager, so GateClicked must always run first.
 */
using Belvevik.Kotr.Services;
using Belvevik.Lumberjack;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using Belvevik.Kotr.Model.WorldMap;
using UnityEngine;
using Logger = Belvevik.Lumberjack.Logger;

public class RealmGateManager : MediatedUi
{
    /// <summary>
    /// Each gate has its own bit: GateN1 is 2, GateN2 is 4, and so on up to GateW2 at 256. Gates
    /// can therefore be combined with | and tested with &amp;. None is 1, a bit that no gate uses.
    /// </summary>
    public enum RealmPortals
    {
        None    = 1,
        GateN1  = 2 << 0,
        GateN2  = 2 << 1,
        GateS1  = 2 << 2,
        GateS2  = 2 << 3,
        GateE1  = 2 << 4,
        GateE2  = 2 << 5,
        GateW1  = 2 << 6,
        GateW2  = 2 << 7
    }

    /// <summary>
    /// Both gates of the north and of the south side.
    /// </summary>
    public static class RealmHGates
    {
        /// <summary>
        /// North is 2 | 4 = 6, so a mask contains both north gates only when (mask &amp; North) ==
        /// North.
        /// </summary>
        public const RealmPortals North = RealmPortals.GateN1 | RealmPortals.GateN2;
        public const RealmPortals South = RealmPortals.GateS1 | RealmPortals.GateS2;
    }

    /// <summary>
    /// Both gates of the east and of the west side.
    /// </summary>
    public static class RealmVGates
    {
        /// <summary>
        /// East is 32 | 64 = 96 and West is 128 | 256 = 384.
        /// </summary>
        public const RealmPortals East = RealmPortals.GateE1 | RealmPortals.GateE2;
        public const RealmPortals West = RealmPortals.GateW1 | RealmPortals.GateW2;
    }

    /// <summary>
    /// Each gate has four scene objects: a clickable listener, a blue and a red marker, and a gap
    /// object further down. ShowGatesAsOpen sets all four for every gate.
    /// </summary>
    [SerializeField]
    private UIEventListener _realmGateN1;
    [SerializeField]
    private GameObject _realmGateN1Blue;
    [SerializeField]
    private GameObject _realmGateN1Red;
    [SerializeField]
    private UIEventListener _realmGateN2;
    [SerializeField]
    private GameObject _realmGateN2Blue;
    [SerializeField]
    private GameObject _realmGateN2Red;

    [SerializeField]
    private UIEventListener _realmGateS1;
    [SerializeField]
    private GameObject _realmGateS1Blue;
    [SerializeField]
    private GameObject _realmGateS1Red;
    [SerializeField]
    private UIEventListener _realmGateS2;
    [SerializeField]
    private GameObject _realmGateS2Blue;
    [SerializeField]
    private GameObject _realmGateS2Red;

    [SerializeField]
    private UIEventListener _realmGateE1;
    [SerializeField]
    private GameObject _realmGateE1Blue;
    [SerializeField]
    private GameObject _realmGateE1Red;
    [SerializeField]
    private UIEventListener _realmGateE2;
    [SerializeField]
    private GameObject _realmGateE2Blue;
    [SerializeField]
    private GameObject _realmGateE2Red;

    [SerializeField]
    private UIEventListener _realmGateW1;
    [SerializeField]
    private GameObject _realmGateW1Blue;
    [SerializeField]
    private GameObject _realmGateW1Red;
    [SerializeField]
    private UIEventListener _realmGateW2;
    [SerializeField]
    private GameObject _realmGateW2Blue;
    [SerializeField]
    private GameObject _realmGateW2Red;

    [SerializeField]
    private GameObject _realmGateN1Gap;
    [SerializeField]
    private GameObject _realmGateN2Gap;

    [SerializeField]
    private GameObject _realmGateS1Gap;
    [SerializeField]
    private GameObject _realmGateS2Gap;

    [SerializeField]
    private GameObject _realmGateE1Gap;
    [SerializeField]
    private GameObject _realmGateE2Gap;

    [SerializeField]
    private GameObject _realmGateW1Gap;
    [SerializeField]
    private GameObject _realmGateW2Gap;

    /// <summary>
    /// Fetched only in Start, and ChangeRealmDialogCallback needs it to find the WorldMapManager.
    /// </summary>
    private IUIStateManager _stateManager;
    private RealmGatesMediator _realmGatesMediator;
    /// <summary>
    /// Region and tile beyond the clicked gate. GateClicked sets them before it opens the alert,
    /// and ChangeRealmDialogCallback uses the tile after confirmation.
    /// </summary>
    private MapPoint _targetedRegion;
    private MapPoint _tileTarget;
    private RealmPortals _exitGate;
    /// <summary>
    /// Set while a gate alert is open so that further clicks open no second dialog. The dialog
    /// callback clears it on any answer.
    /// </summary>
    private bool _showingDialog;

    private void Start()
    {
        // Guards the one-time setup, so a second Start call does not subscribe GateClicked twice
        // to each listener.
        if (_stateManager == null)
        {
            _stateManager = ClientSingleton.Instance.UIStateManager;

            _realmGateN1.onClick += new UIEventListener.VoidDelegate(GateClicked);
            _realmGateN2.onClick += new UIEventListener.VoidDelegate(GateClicked);

            _realmGateS1.onClick += new UIEventListener.VoidDelegate(GateClicked);
            _realmGateS2.onClick += new UIEventListener.VoidDelegate(GateClicked);

            _realmGateE1.onClick += new UIEventListener.VoidDelegate(GateClicked);
            _realmGateE2.onClick += new UIEventListener.VoidDelegate(GateClicked);

            _realmGateW1.onClick += new UIEventListener.VoidDelegate(GateClicked);
            _realmGateW2.onClick += new UIEventListener.VoidDelegate(GateClicked);
        }
        // _mediator comes from the MediatedUi base. The typed copy is kept here so the
        // gate-specific mediator calls need no cast.
        if (_mediator == null)
        {
            _realmGatesMediator = new RealmGatesMediator(this);
            _mediator = _realmGatesMediator;
        }
    }

    private void HandleOnGridLoaded ()
    {
        // Asks the mediator to refresh the gates. It holds no gate state of its own.
        _realmGatesMediator.RefreshGates();
    }

    public void OnRealmChanged (MapPoint realm, bool isHome, RealmPortals openPortals, RealmPortals closingPortals, RealmPortals closingSoonPortals)
    {
        // The realm and isHome arguments play no part in the display. Only the three masks are
        // forwarded.
        ShowGatesAsOpen(openPortals, closingPortals, closingSoonPortals);
    }

    private void GateClicked (GameObject obj)
    {
        // Reset first so that an object matching no gate leaves None, and then no dialog opens.
        _exitGate = RealmPortals.None;
        if (obj == _realmGateN1.gameObject)
        {
            _exitGate = RealmPortals.GateN1;
        }
        else if (obj == _realmGateN2.gameObject)
        {
            _exitGate = RealmPortals.GateN2;
        }
        else if (obj == _realmGateS1.gameObject)
        {
            _exitGate = RealmPortals.GateS1;
        }
        else if (obj == _realmGateS2.gameObject)
        {
            _exitGate = RealmPortals.GateS2;
        }
        else if (obj == _realmGateE1.gameObject)
        {
            _exitGate = RealmPortals.GateE1;
        }
        else if (obj == _realmGateE2.gameObject)
        {
            _exitGate = RealmPortals.GateE2;
        }
        else if (obj == _realmGateW1.gameObject)
        {
            _exitGate = RealmPortals.GateW1;
        }
        else if (obj == _realmGateW2.gameObject)
        {
            _exitGate = RealmPortals.GateW2;
        }
        else
        {
            Logger.LogUi(LogLevel.ERROR, "Gate not found? Go West? Life is peacefull there");
        }

        if (_exitGate != RealmPortals.None)
        {
            // If a dialog is already open the click is dropped entirely. The target fields then
            // keep the values from the first click.
            if (!_showingDialog)
            {
                _showingDialog = true;
                _targetedRegion = _realmGatesMediator.GetRegionLedToFrom(_exitGate);
                _tileTarget = _realmGatesMediator.GetRoughTileLedToFrom(_exitGate, _targetedRegion);

                // Both branches use the same title, formatted with the target region's position in
                // the open-regions list. They differ only in the message key, home or other.
                bool isHome = _realmGatesMediator.IsHomeRegion(_targetedRegion);
                if (isHome)
                {
                    Utilities.ShowAlert(Alert.AlertType.yesOrNo,
                        string.Format(L10NUtils.Localize("panhome_region_yesno_title"),
                            WorldMapService.GetOpenRegions().IndexOf(_targetedRegion)),
                        L10NUtils.Localize("panhome_region_yesno_home_message"), ChangeRealmDialogCallback);
                }
                else
                {
                    Utilities.ShowAlert(Alert.AlertType.yesOrNo,
                        string.Format(L10NUtils.Localize("panhome_region_yesno_title"),
                            WorldMapService.GetOpenRegions().IndexOf(_targetedRegion)),
                        L10NUtils.Localize("panhome_region_yesno_other_message"), ChangeRealmDialogCallback);
                }
            }
        }
    }


    public void StartingChangingRealm()
    {

    }

    private void ChangeRealmDialogCallback(Alert.Action action)
    {
        // Cleared before the action is checked, so cancelling also lets a new gate click open a
        // dialog.
        _showingDialog = false;
        if (action == Alert.Action.confirmed)
        {
            WorldMapManager worldMapManager;
            // If the state manager or the WorldMapManager scene component is missing, the
            // confirmed move is only logged and dropped.
            if (_stateManager != null && _stateManager.SceneComponents.ContainsKey("WorldMapManager"))
            {
                worldMapManager = (WorldMapManager)_stateManager.SceneComponents["WorldMapManager"];
            }
            else
            {
                Logger.LogUi(LogLevel.DEBUG, "RealmGateManager ChangeRealmDialogCallback: could not assign WorldMapManager");
                return;
            }
            // The loading dialog opens before the pan to the tile stored by GateClicked.
            worldMapManager.ShowLoadingRealmDialog();
            worldMapManager.PanToAnyRealmTile(_tileTarget);
        }
    }

    /// <summary>
    /// Handles every gate the same way. A gate missing from openGates has all four objects hidden,
    /// whatever the other masks say. For an open gate, closingSoon hides the clickable and the gap,
    /// Blue shows unless the gate is closing, and Red shows only when it is closing but not closing
    /// soon. Example for GateN1 (2): open 2, closing 2, closingSoon 0 gives clickable and gap on,
    /// blue off, red on. Adding closingSoon 2 turns all four off.
    /// </summary>
    public void ShowGatesAsOpen(RealmPortals openGates,
        RealmPortals closingGates, RealmPortals closingSoonGates)
    {
        if ((openGates & RealmPortals.GateN1) == RealmPortals.GateN1)
        {
            bool closingSoon = ((closingSoonGates & RealmPortals.GateN1) == RealmPortals.GateN1);
            bool closing = ((closingGates & RealmPortals.GateN1) == RealmPortals.GateN1);
            _realmGateN1.gameObject.SetActive(!closingSoon);
            _realmGateN1Gap.SetActive(!closingSoon);
            _realmGateN1Blue.SetActive(!closing);
            _realmGateN1Red.SetActive(!closingSoon && closing);
        }
        else
        {
            _realmGateN1.gameObject.SetActive(false);
            _realmGateN1Gap.SetActive(false);
            _realmGateN1Blue.SetActive(false);
            _realmGateN1Red.SetActive(false);
        }
        if ((openGates & RealmPortals.GateN2) == RealmPortals.GateN2)
        {
            bool closingSoon = ((closingSoonGates & RealmPortals.GateN2) == RealmPortals.GateN2);
            bool closing = ((closingGates & RealmPortals.GateN2) == RealmPortals.GateN2);
            _realmGateN2.gameObject.SetActive(!closingSoon);
            _realmGateN2Gap.SetActive(!closingSoon);
            _realmGateN2Blue.SetActive(!closing);
            _realmGateN2Red.SetActive(!closingSoon && closing);
        }
        else
        {
            _realmGateN2.gameObject.SetActive(false);
            _realmGateN2Gap.SetActive(false);
            _realmGateN2Blue.SetActive(false);
            _realmGateN2Red.SetActive(false);
        }

        if ((openGates & RealmPortals.GateS1) == RealmPortals.GateS1)
        {
            bool closingSoon = ((closingSoonGates & RealmPortals.GateS1) == RealmPortals.GateS1);
            bool closing = ((closingGates & RealmPortals.GateS1) == RealmPortals.GateS1);
            _realmGateS1.gameObject.SetActive(!closingSoon);
            _realmGateS1Gap.SetActive(!closingSoon);
            _realmGateS1Blue.SetActive(!closing);
            _realmGateS1Red.SetActive(!closingSoon && closing);
        }
        else
        {
            _realmGateS1.gameObject.SetActive(false);
            _realmGateS1Gap.SetActive(false);
            _realmGateS1Blue.SetActive(false);
            _realmGateS1Red.SetActive(false);
        }
        if ((openGates & RealmPortals.GateS2) == RealmPortals.GateS2)
        {
            bool closingSoon = ((closingSoonGates & RealmPortals.GateS2) == RealmPortals.GateS2);
            bool closing = ((closingGates & RealmPortals.GateS2) == RealmPortals.GateS2);
            _realmGateS2.gameObject.SetActive(!closingSoon);
            _realmGateS2Gap.SetActive(!closingSoon);
            _realmGateS2Blue.SetActive(!closing);
            _realmGateS2Red.SetActive(!closingSoon && closing);
        }
        else
        {
            _realmGateS2.gameObject.SetActive(false);
            _realmGateS2Gap.SetActive(false);
            _realmGateS2Blue.SetActive(false);
            _realmGateS2Red.SetActive(false);
        }

        if ((openGates & RealmPortals.GateE1) == RealmPortals.GateE1)
        {
            bool closingSoon = ((closingSoonGates & RealmPortals.GateE1) == RealmPortals.GateE1);
            bool closing = ((closingGates & RealmPortals.GateE1) == RealmPortals.GateE1);
            _realmGateE1.gameObject.SetActive(!closingSoon);
            _realmGateE1Gap.SetActive(!closingSoon);
            _realmGateE1Blue.SetActive(!closing);
            _realmGateE1Red.SetActive(!closingSoon && closing);
        }
        else
        {
            _realmGateE1.gameObject.SetActive(false);
            _realmGateE1Gap.SetActive(false);
            _realmGateE1Blue.SetActive(false);
            _realmGateE1Red.SetActive(false);
        }
        if ((openGates & RealmPortals.GateE2) == RealmPortals.GateE2)
        {
            bool closingSoon = ((closingSoonGates & RealmPortals.GateE2) == RealmPortals.GateE2);
            bool closing = ((closingGates & RealmPortals.GateE2) == RealmPortals.GateE2);
            _realmGateE2.gameObject.SetActive(!closingSoon);
            _realmGateE2Gap.SetActive(!closingSoon);
            _realmGateE2Blue.SetActive(!closing);
            _realmGateE2Red.SetActive(!closingSoon && closing);
        }
        else
        {
            _realmGateE2.gameObject.SetActive(false);
            _realmGateE2Gap.SetActive(false);
            _realmGateE2Blue.SetActive(false);
            _realmGateE2Red.SetActive(false);
        }

        if ((openGates & RealmPortals.GateW1) == RealmPortals.GateW1)
        {
            bool closingSoon = ((closingSoonGates & RealmPortals.GateW1) == RealmPortals.GateW1);
            bool closing = ((closingGates & RealmPortals.GateW1) == RealmPortals.GateW1);
            _realmGateW1.gameObject.SetActive(!closingSoon);
            _realmGateW1Gap.SetActive(!closingSoon);
            _realmGateW1Blue.SetActive(!closing);
            _realmGateW1Red.SetActive(!closingSoon && closing);
        }
        else
        {
            _realmGateW1.gameObject.SetActive(false);
            _realmGateW1Gap.SetActive(false);
            _realmGateW1Blue.SetActive(false);
            _realmGateW1Red.SetActive(false);
        }
        if ((openGates & RealmPortals.GateW2) == RealmPortals.GateW2)
        {
            bool closingSoon = ((closingSoonGates & RealmPortals.GateW2) == RealmPortals.GateW2);
            bool closing = ((closingGates & RealmPortals.GateW2) == RealmPortals.GateW2);
            _realmGateW2.gameObject.SetActive(!closingSoon);
            _realmGateW2Gap.SetActive(!closingSoon);
            _realmGateW2Blue.SetActive(!closing);
            _realmGateW2Red.SetActive(!closingSoon && closing);
        }
        else
        {
            _realmGateW2.gameObject.SetActive(false);
            _realmGateW2Gap.SetActive(false);
            _realmGateW2Blue.SetActive(false);
            _realmGateW2Red.SetActive(false);
        }
    }
}
