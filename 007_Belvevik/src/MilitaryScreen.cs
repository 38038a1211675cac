/*
 * Runs a military screen with three tabs in the cycle driven by the UI state manager. Awake builds
 * the tab strip and instantiates the recruit and equipment panels. InitUIFromCache loads two
 * atlases asynchronously and creates mediators, and ShowUI and HideUI play one tween forwards or
 * backwards. ReturnUIToCache resets mediators and unloads the atlases. The RECRUITMENT and
 * ASSIGNMENT tabs both show the recruit panel, while EQUIPMENT shows the equipment panel.
 */
using System;
using UnityEngine;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Events;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.Utility;
using Belvevik.StateManager.API;

[RequireComponent(typeof(CachedUIMediatorManager))]
public class MilitaryScreen : MonoBehaviour, IUIManaged {
	/// <summary>
	/// The ToString names serve as tab ids and as part of localization keys.
	/// </summary>
	public enum View { RECRUITMENT = 0, EQUIPMENT = 1, ASSIGNMENT = 2}

	[SerializeField] private UISprite _bg;
    [SerializeField] private UIImageButton _closeButton;
    [SerializeField] private PrefabInstantiator _tabHolder;
    [SerializeField] private PrefabInstantiator _recruitGroup;
    [SerializeField] private PrefabInstantiator _equipGroup;
    [SerializeField] private TweenGroup _showHideTween;
    
    private IUIStateManager _stateManager;
	private CachedUIMediatorManager _mediatorManager;

	private BelvevikScrollTabsWidget _tabWidget;

    private RecruitPanel _recruitPanel;
    private EquipmentResearchPanel _equipPanel;

    private View _viewMode;
    public View CurrentViewMode {
	    get {
	        return _viewMode;
	    }
	    // Only a real change updates the panels and raises the view-mode event.
	    set {
			if(_viewMode != value) {
	            _viewMode = value;
                UpdateViewActiveState();
                MilitaryScreenEvent.TriggerOnViewModeChanged(_viewMode);
            }
        }
    }

    private UIAtlas _troopAtlas;
    private UIAtlas _equipmentAtlas;

    void Awake() {
        // Removing the handler before adding it avoids a double subscription.
        UIEventListener.Get(_closeButton.gameObject).onClick -= OnCloseClick;
        UIEventListener.Get(_closeButton.gameObject).onClick += OnCloseClick;

		_mediatorManager = gameObject.GetComponent<CachedUIMediatorManager>();
        _stateManager = ClientSingleton.Instance.UIStateManager;

		_tabWidget = _tabHolder.InstantiatePrefab<BelvevikScrollTabsWidget>();
		// Each key is built from the lower-cased enum name, for example RECRUITMENT gives
		// "military_screen_recruitment".
		BelvevikTabData[] tabData = new BelvevikTabData[] {
			new BelvevikTabData(){ id = MilitaryScreen.View.RECRUITMENT.ToString(), label = L10NUtils.Localize(string.Format("military_screen_{0}", MilitaryScreen.View.RECRUITMENT.ToString().ToLower()))},
			new BelvevikTabData(){ id = MilitaryScreen.View.EQUIPMENT.ToString(), label = L10NUtils.Localize(string.Format("military_screen_{0}", MilitaryScreen.View.EQUIPMENT.ToString().ToLower()))},
			new BelvevikTabData(){ id = MilitaryScreen.View.ASSIGNMENT.ToString(), label = L10NUtils.Localize(string.Format("military_screen_{0}", MilitaryScreen.View.ASSIGNMENT.ToString().ToLower()))},
		};
        // Layout values are set before Init, which builds the tabs.
        _tabWidget.StartEndPadding = 215;
        _tabWidget.TabPadding = 5;
        _tabWidget.TabHeight = 40;
        _tabWidget.MinTabWidth = 130;
        _tabWidget.MaxTabWidth = 130;
		_tabWidget.onTabWidgetClick -= OnTabClick;
		_tabWidget.onTabWidgetClick += OnTabClick;
		_tabWidget.CenterTabs = false;
        _tabWidget.Init(tabData, 890);
		_tabWidget.DraggingEnabled = false;

        _recruitPanel = _recruitGroup.InstantiatePrefab<RecruitPanel>();
        _equipPanel   = _equipGroup.InstantiatePrefab<EquipmentResearchPanel>();

		// Called after both panels are instantiated.
		_mediatorManager.InitWidgetList();
	}

    public void InitUIFromCache(params object[] args) {
        // The panels receive their atlases only when each load completes, which can be after this
        // method returns.
        TextureManager.LoadUIAtlasAsync("ngui_atlases/commander_busts_atlas", delegate(UIAtlas atlas) {
            _troopAtlas = atlas;
            _recruitPanel.TroopAtlas = _troopAtlas;
            _equipPanel.TroopAtlas = _troopAtlas;
        });

        TextureManager.LoadUIAtlasAsync("ngui_atlases/equipment_atlas", delegate(UIAtlas atlas) {
            _equipmentAtlas = atlas;
            _equipPanel.EquipmentAtlas = _equipmentAtlas;
		});

        _mediatorManager.CreateMediators();
    }

    public void ShowUI(OnAnimationCompleted callback) {
        // The callback must be non-null, since its Target and Method are read. It replaces any
        // previous onFinished handler.
        _showHideTween.onFinished = (TweenGroup.AllTweensCompleted)Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        _showHideTween.Play(true);

        _tabWidget.SelectedIndex = 0;
        // _viewMode starts as RECRUITMENT (0), so this setter can be a no-op. The explicit
        // UpdateViewActiveState call makes the panels match the view in every case.
        CurrentViewMode = View.RECRUITMENT;
        UpdateViewActiveState();
    }

    public void HideUI(OnAnimationCompleted callback) {
        _showHideTween.onFinished  = (TweenGroup.AllTweensCompleted)Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        _showHideTween.Play(false);
    }

    public void ReturnUIToCache() {
        _mediatorManager.ResetMediators();

        // Panel atlas references are cleared before the atlases are unloaded.
        _recruitPanel.ClearAtlasRefs();
        _equipPanel.ClearAtlasRefs();

        TextureManager.UnloadUIAtlas(_equipmentAtlas);
        TextureManager.UnloadUIAtlas(_troopAtlas);
	}

    private void UpdateViewActiveState() {
        // The recruit panel serves both RECRUITMENT and ASSIGNMENT.
        _recruitPanel.gameObject.SetActive(_viewMode == View.RECRUITMENT || _viewMode == View.ASSIGNMENT);
        _equipPanel.gameObject.SetActive(_viewMode == View.EQUIPMENT);
	}
  
    private void OnCloseClick(GameObject go) {
        _stateManager.HideUI(gameObject);
    }

    /// <summary>
    /// Any id other than RECRUITMENT or EQUIPMENT falls through to ASSIGNMENT.
    /// </summary>
    private void OnTabClick(GameObject go, string id) {
		bool isRecruit = id.Equals(View.RECRUITMENT.ToString());
		bool isEquip = id.Equals(View.EQUIPMENT.ToString());

		if(isRecruit) {
            CurrentViewMode = View.RECRUITMENT;
		} else if(isEquip) {
            CurrentViewMode = View.EQUIPMENT;
        } else {
            CurrentViewMode = View.ASSIGNMENT;
        }
	}
}
