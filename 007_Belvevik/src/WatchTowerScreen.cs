/*
 * Drives the watch tower upgrade panel. It shows labels for current and next power and for raid
 * detection range. When idle it offers an upgrade button with a resource cost widget; while an
 * upgrade runs it shows a progress bar, the remaining time and a premium speed-up button. Awake
 * builds the runtime widgets and a decorative Vectrosity circle, and wires the buttons to stored
 * StartUpgrade callbacks. Reuse goes through the IUIManaged methods: InitUIFromCache creates the
 * WatchTowerMediator, ShowUI resets the widgets, requests a refresh and plays the show tween, and
 * ReturnUIToCache removes the mediator. UpdateUpgradeInfo switches between in-progress, maxed and
 * upgradeable layouts, and sets each one up only once until ResetUI.
 */
using System;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Services;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using Belvevik.Kotr.View.WorldMap.Mediators;
using Belvevik.Kotr.View.WorldMap.UI.API;
using UnityEngine;
using Vectrosity;
using Resources = Belvevik.Kotr.Model.Resources;


public class WatchTowerScreen : MediatedUi, IUIManaged, IWatchTowerUI
{
    [SerializeField]
    private UILabel _watchTowerLabel;
    [SerializeField]
    private UILabel _raidDetectionLabel;
    [SerializeField]
    private UILabel _levelNewLabel;
    [SerializeField]
    private UILabel _raidDetectionNewLabel;
    [SerializeField]
    private UILabel _upgradeTimeLabel;
    [SerializeField]
    private UILabel _upgradeTimeRemainingLabel;
    [SerializeField]
    private SimpleProgressBar _timeRemainingProgress;
    [SerializeField]
    private UIImageButton _upgradeButton;
    [SerializeField]
    private UILabel _upgradeStatusLabel;
    [SerializeField]
    private UIImageButton _closeButton;

    [SerializeField]
    private TweenGroup _showHideGroup;

    [SerializeField]
    private GameObject _vectorCircleHolder;
    [SerializeField]
    private GameObject _vectorCircle;
    [SerializeField]
    private Material _lineMaterial;
    [SerializeField]
    private Color _lineColor;
    private float _scaleTexture = 1.6f;

    /// <summary>
    /// Made from a prefab in Awake rather than serialized; its OnClick runs the speed-up callback.
    /// </summary>
    private PremiumButton _finishNowButton;
    /// <summary>
    /// Only one callback of each kind is held, so adding another replaces the first.
    /// </summary>
    private StartUpgrade _startCallback;
    private StartUpgrade _speedupCallback;

    private VectorLine _circleUI;
    private IUIStateManager _stateManager;
    private ResourcesWidget _resourcesWidget;

    /// <summary>
    /// Set once the maxed layout is in place so it is not rebuilt on every update; ResetUI clears
    /// it.
    /// </summary>
    private bool _maxedOut;
    /// <summary>
    /// Level whose next-level labels were last written; -1 means none, which forces the next
    /// upgrading update to write them.
    /// </summary>
    private int _updatedLevel = -1;

    public TweenGroup.AllTweensCompleted SecondaryShowCallback
    {
        get;
        set;
    }

    public TweenGroup.AllTweensCompleted SecondaryHideCallback
    {
        get;
        set;
    }


    protected override void Awake()
    {
        // Placed at a fixed offset inside this panel and switched to the speed-up style before the
        // base setup runs.
        _finishNowButton = (Utilities.InstantiatePrefab("PremiumbuttonWidget", gameObject, true)).GetComponent<PremiumButton>();
        _finishNowButton.transform.localPosition = new Vector3(-45F, -81F, -5F);
        _finishNowButton.PremiumButtonType = PremiumButton.ButtonType.Speedup;

        base.Awake();
        CreateCircleForUI();
        CreateResourcesWidget();

        _stateManager = ClientSingleton.Instance.UIStateManager;

        UIEventListener.Get(_closeButton.gameObject).onClick += OnCloseClick;
        if(_circleUI != null)
        {
            _circleUI.SetTextureScale(_scaleTexture);
        }

        // The upgrade button uses a listener component already on it, while the close button gets
        // or adds one through UIEventListener.Get.
        _upgradeButton.GetComponent<UIEventListener>().onClick += UpgradeButtonPressed;
        _finishNowButton.OnClick += SpeedupButtonPressed;
    }

    public void AddCallbackForStartUpgrade(StartUpgrade callback)
    {
        _startCallback = callback;
    }

    public void AddCallbackForSpeedupUpgrade(StartUpgrade callback)
    {
        _speedupCallback = callback;
    }

    public void UpdatePositionRadius(MapPoint kingdomLocation, float r1)
    {
    }

    /// <summary>
    /// Resetting before the refresh clears the layout guards, so the next layout is built anew
    /// instead of keeping the in-progress widgets.
    /// </summary>
    public void UpgradeCompleted()
    {
        _finishNowButton.ResetButton();
        ResetUI();
        ((WatchTowerMediator)_mediator).ManualRefresh();
    }

    /// <summary>
    /// The first block decides whether the next-level labels show. The second picks one of three
    /// layouts: in progress when progress &gt; 0, maxed when levelNew equals currentLevel or is -1,
    /// otherwise upgradeable.
    /// </summary>
    public void UpdateUpgradeInfo(int currentLevel, float currentLeagues, int levelNew, float leaguesNew, long time, float progress, IUpgradeQuery query, Resources currentRes, int goldFinishCost)
    {
        _watchTowerLabel.text = string.Format(L10NUtils.Localize("watchtower_power"), currentLevel);
        _raidDetectionLabel.text = string.Format(L10NUtils.Localize("watchtower_raid_detection"), Mathf.RoundToInt(currentLeagues));

        //Handle checking if we are upgrading
        if(progress > 0 || currentLevel != levelNew && levelNew!=-1)
        {
            // Labels are rewritten only when levelNew changes, not on every update.
            if(_updatedLevel != levelNew)
            {
                _levelNewLabel.text = string.Format(L10NUtils.Localize("watchtower_level"), levelNew);
                _raidDetectionNewLabel.gameObject.SetActive(true);
                _raidDetectionNewLabel.text = string.Format(L10NUtils.Localize("watchtower_raid_detection"), Mathf.RoundToInt(leaguesNew));
                _levelNewLabel.gameObject.SetActive(true);

                _updatedLevel = levelNew;
            }
        }
        else if (currentLevel == levelNew || levelNew==-1)
        {
            if (_levelNewLabel.gameObject.activeSelf)
            {
                _levelNewLabel.gameObject.SetActive(false);
            }

            if(_raidDetectionNewLabel.gameObject.activeSelf)
            {
                _raidDetectionNewLabel.gameObject.SetActive(false);
            }
        }

        // Progress is checked before the level tests, so a running upgrade shows this layout even
        // when the levels match.
        if( progress > 0 )
        {
            // The finish button's active state marks this layout as already set up, and ResetUI
            // hides the button so the setup runs again. Progress, remaining time and price are
            // refreshed on every call.
            if(!_finishNowButton.gameObject.activeSelf)
            {
                _upgradeStatusLabel.gameObject.SetActive(true);
                _upgradeStatusLabel.text = L10NUtils.Localize("watchtower_upgrade_in_progress");
                _upgradeTimeLabel.gameObject.SetActive(false);
                _upgradeTimeRemainingLabel.gameObject.SetActive(true);
                // Disabled rather than hidden, so the button stays visible but does not respond
                // during the upgrade.
                _upgradeButton.enabled = false;
                _resourcesWidget.gameObject.SetActive(false);
                _finishNowButton.gameObject.SetActive(true);
                _timeRemainingProgress.gameObject.SetActive(true);
            }
            _timeRemainingProgress.Progress = progress;
            _upgradeTimeRemainingLabel.text = string.Format(L10NUtils.Localize("watchtower_complete_time"), L10NUtils.LocalizeTime(time, false));
            _finishNowButton.PremiumValue = goldFinishCost;
        }
        else if (currentLevel == levelNew || levelNew==-1)
        {
            if( !_maxedOut )
            {
                _upgradeStatusLabel.gameObject.SetActive(true);
                _upgradeStatusLabel.text = L10NUtils.Localize("watchtower_upgrade_full");
                _upgradeTimeLabel.gameObject.SetActive(false);
                _upgradeTimeRemainingLabel.gameObject.SetActive(false);
                _resourcesWidget.gameObject.SetActive(false);
                _finishNowButton.gameObject.SetActive(false);
                _upgradeButton.gameObject.SetActive(false);

                _maxedOut= true;
            }
        }
        else
        {
            // The upgrade button's active state serves as the already-set-up marker, as the finish
            // button does above.
            if (!_upgradeButton.gameObject.activeSelf)
            {
                _upgradeStatusLabel.gameObject.SetActive(true);
                _upgradeStatusLabel.text = L10NUtils.Localize("watchtower_upgrade_to");
                _resourcesWidget.gameObject.SetActive(true);
                _resourcesWidget.SetCosts(query, true);
                _finishNowButton.gameObject.SetActive(false);
                _upgradeButton.gameObject.SetActive(true);
                _upgradeTimeLabel.gameObject.SetActive(true);
            }

            // Re-evaluated on every call, so the button follows resource changes and undoes the
            // disable applied in UpgradeButtonPressed.
            var canAfford = _resourcesWidget.UpdateCanAfford(currentRes);
            _upgradeButton.enabled = canAfford;
            _upgradeTimeLabel.text = L10NUtils.LocalizeTime(time, false);
        }
    }

    protected void OnCloseClick(GameObject go)
    {
        Close();
    }

    #region IWatchTowerUI implementation

    /// <summary>
    /// Same reset-and-refresh as UpgradeCompleted, so the guards let the in-progress layout be set
    /// up from scratch.
    /// </summary>
    public void UpgradeStarted()
    {
        ResetUI();
        ((WatchTowerMediator)_mediator).ManualRefresh();
    }

    #endregion

    #region IMenu implementation

    public void Close()
    {
        _stateManager.HideUI(gameObject);
    }

    #endregion


    /// <summary>
    /// The start callback runs only when the mediator allows building, but the queue window opens
    /// either way unless it is already showing. The button then stays disabled until the
    /// upgradeable layout re-checks affordability on a later update.
    /// </summary>
    private void UpgradeButtonPressed(GameObject button)
    {
        if ((_mediator as WatchTowerMediator).IsBuildingAllowed())
        {
            if(_startCallback != null)
            {
                _startCallback();
            }
        }
        if(!_stateManager.IsShowing("QueueWindow"))
        {
            var window2 = _stateManager.InstantiateUI("QueueWindow");
            _stateManager.ShowUI(window2);
        }
        _upgradeButton.enabled = false;
    }

    private void SpeedupButtonPressed(GameObject button)
    {
        if(_speedupCallback != null)
        {
            _speedupCallback();
        }
    }


    private void CreateResourcesWidget()
    {
        _resourcesWidget = Utilities.InstantiatePrefab("ResourcesWidget", gameObject, true).GetComponent<ResourcesWidget>();

        _resourcesWidget.gameObject.transform.localPosition = new Vector3(-64f, -33f, -2f); //Positio resource widget
        _resourcesWidget.SetTitle(L10NUtils.Localize("watchtower_cost"));
        _resourcesWidget.SetState(true);
    }

    private void CreateCircleForUI()
    {
        // Uses the Default layer, unlike the map circles, which use the Map layer.
        var mapLayer = LayerMask.NameToLayer("Default");

        // A holder scale of 320 and a circle radius of 0.5 give a circle 320 units across, because
        // the line's own transform keeps a scale of one.
        float r1Meters = 320f;
        _vectorCircleHolder.transform.localScale = new Vector3(r1Meters,r1Meters, 1f);
        // Create Now
        if(_circleUI == null)
        {
            _circleUI = new VectorLine("UIRadius1", new Vector3[128+1], _lineMaterial, 10f);
            _circleUI.vectorObject.transform.parent = _vectorCircleHolder.transform;
            _circleUI.vectorObject.transform.localPosition = Vector3.zero;
            _circleUI.vectorObject.transform.localScale = Vector3.one;
            _circleUI.joins = Joins.Weld;
            _circleUI.layer = mapLayer;
            _circleUI.SetColor(_lineColor);
        }
        _circleUI.MakeCircle(Vector3.zero, 0.5f);
        _circleUI.SetTextureScale(_scaleTexture);
        _circleUI.Draw3D();
        _vectorCircleHolder.SetActive(true);
    }


    /// <summary>
    /// Base teardown runs first here, and the UI circle line is destroyed afterwards.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        if(_circleUI != null)
        {
            VectorLine.Destroy(ref _circleUI);
        }
    }

    #region IUIManaged implementation

    /// <summary>
    /// args are ignored. A mediator is created only when none exists, so a fresh one is made after
    /// ReturnUIToCache has removed the old one.
    /// </summary>
    public void InitUIFromCache (params object[] args)
    {
        ResetUI();
        if(_mediator == null)
        {
            _mediator = new WatchTowerMediator(this);
            this.UpdateInterval = 1;
        }
    }

    /// <summary>
    /// Clears both caching fields and hides the widgets whose activeSelf the layout guards test, so
    /// the next UpdateUpgradeInfo redoes labels and layout from scratch.
    /// </summary>
    public void ResetUI()
    {
        _updatedLevel = -1;
        _maxedOut = false;
        _levelNewLabel.gameObject.SetActive(false);
        _raidDetectionNewLabel.gameObject.SetActive(false);
        _upgradeTimeLabel.gameObject.SetActive(false);
        _upgradeTimeRemainingLabel.gameObject.SetActive(false);
        _timeRemainingProgress.gameObject.SetActive(false);
        _finishNowButton.gameObject.SetActive(false);
        _upgradeButton.gameObject.SetActive(false);
        _upgradeStatusLabel.gameObject.SetActive(false);

    }

    /// <summary>
    /// InitUIFromCache must have set the mediator first, since it is cast and called directly.
    /// Resetting and then refreshing fills the panel again before the tween plays.
    /// </summary>
    public void ShowUI (OnAnimationCompleted callback)
    {
        ResetUI();
        ((WatchTowerMediator)_mediator).ManualRefresh();

        // Rebinds the caller's OnAnimationCompleted to the tween group's delegate type through its
        // Target and Method. The callback must therefore be non-null with a fitting signature; the
        // assignment replaces any earlier handler before the secondary callback is appended.
        _showHideGroup.onFinished = (TweenGroup.AllTweensCompleted)Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        if(SecondaryShowCallback != null)
        {
            _showHideGroup.onFinished += SecondaryShowCallback;
        }
        _showHideGroup.Play(true);
    }

    /// <summary>
    /// Unlike ShowUI, nothing is reset or refreshed before hiding; the same callback rebinding
    /// applies.
    /// </summary>
    public void HideUI (OnAnimationCompleted callback)
    {
        _showHideGroup.onFinished = (TweenGroup.AllTweensCompleted)Delegate.CreateDelegate (typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        if(SecondaryHideCallback != null)
        {
            _showHideGroup.onFinished += SecondaryHideCallback;
        }
        _showHideGroup.Play(false);
    }

    /// <summary>
    /// Only detaches the mediator; InitUIFromCache supplies a new one on reuse.
    /// </summary>
    public void ReturnUIToCache ()
    {
        RemoveMediator();
    }

    #endregion
}
