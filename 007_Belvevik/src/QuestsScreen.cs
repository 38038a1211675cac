/*
 * Shows the current quest: an advisor portrait, localized title, description and hint, reward
 * amounts and a collect button. When no quest is set, it shows a "none" layout instead. A
 * QuestsScreenMediator created in Start supplies quests through UpdateCurrentQuest. The UI state
 * manager drives the screen through the IUIManaged methods: ShowUI asks the mediator to refresh
 * and then plays the appear tween forward, and HideUI plays it backward and clears the quest.
 * Collect disables the button and hands the reward id, stored as the button's object name, to
 * registered delegates. Advisor textures loaded from asset bundles are unloaded when replaced or
 * when the screen returns to the cache.
 */
using System;
using UnityEngine;
using Belvevik.StateManager.API;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.AssetBundleManager;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.Settlement.Mediators;


[RequireComponent(typeof(TweenGroup))]
public class QuestsScreen : MediatedUi, IUIManaged
{
    /// <summary>
    /// Receives the collect button's object name, which UpdateUI sets to the quest's reward id.
    /// </summary>
    public delegate void OnAttemptRewardCollectDelegate(string rewardId);

    public UITexture _wizard;
    public UITexture _nonWizardAdvisior;
    public UILabel _currentQuestNumber;
    public UILabel _currentQuestTitle;
    public UILabel _currentQuestDesc;
    public UILabel _currentQuestDescComplete;
    public UILabel _currentQuestHint;
    public GameObject _closeButton;
    public UINetworkImageButton _collectButton;
    
    public GameObject _completeGroupGO;
    public GameObject _underwayGroupGO;
    
    public UIGrid _grid;
    public GameObject _goldGroup;
    public GameObject _silverGroup;
    public GameObject _xpGroup;
    public GameObject _timberGroup;
    public GameObject _stoneGroup;
    public GameObject _oreGroup;
    public GameObject _foodGroup;
    
    public UILabel _rewardGold;
    public UILabel _rewardSilver;
    public UILabel _rewardXP;
    public UILabel _rewardTimber;
    public UILabel _rewardStone;
    public UILabel _rewardOre;
    public UILabel _rewardFood;

    public TweenGroup _appearTweenGroup;
    /// <summary>
    /// Null selects the "none" layout in UpdateUI. HideUI resets it to null.
    /// </summary>
    private Objective _currentQuest;
    /// <summary>
    /// Filled through RegisterOnCollectPressed, which removes before adding so each handler is
    /// subscribed at most once.
    /// </summary>
    private OnAttemptRewardCollectDelegate _onAttemptRewardCollectDelegate;
    /// <summary>
    /// Holds the callback from the latest Show or Hide. Calling either again before the tween ends
    /// replaces the earlier callback, so only the newer one is invoked when the tween finishes.
    /// </summary>
    private OnAnimationCompleted _callback;

    // Start/Stop Managers (IUIManaged)
    private IUIStateManager _stateManager;
    private AssetBundleManager _assetManager;
    /// <summary>
    /// The advisor texture this screen loaded itself. CleanLoadedTexture unloads it before another
    /// one is loaded and when the screen returns to the cache.
    /// </summary>
    private Texture _loadedTexture;

    protected override void Awake()
    {
        base.Awake();
        _stateManager = ClientSingleton.Instance.UIStateManager;
        _assetManager = ClientSingleton.Instance.AssetBundleManager;
    }

    void Start()
    {
        // The mediator exists only from Start onward, which is why ShowUI checks it for null.
        _mediator = new QuestsScreenMediator(this);
        UpdateInterval = 1f;
        _appearTweenGroup.onFinished += AnimationFinished;
        UIEventListener buttonEL = _collectButton.gameObject.GetComponent<UIEventListener>();
        // Removing before adding keeps a single Collect subscription on this listener.
        buttonEL.onClick -= Collect;
        buttonEL.onClick += Collect;

        UIEventListener el = _closeButton.GetComponent<UIEventListener>();
        el.onClick -= CloseClicked;
        el.onClick += CloseClicked;
        // First render. With no quest set yet, this shows the "none" layout.
        UpdateUI();
    }
    public void OnCollectCompleted()
    {
        this._collectButton.OnNetworkActivityComplete();
    }

    public void UpdateCurrentQuest(Objective quest)
    {
        _currentQuest = quest;
        UpdateUI();
    }

    public void ObjectiveComplete()
    {
    }

    public void Show(OnAnimationCompleted callback)
    {
        _callback = callback;
        _appearTweenGroup.Play(true);
    }

    void Collect(GameObject gameObject)
    {
        // Disabled before the delegate runs so the button can't be pressed again while the collect
        // is pending. OnCollectCompleted reports when that network activity ends.
        _collectButton.ForceState(UINetworkImageButton.State.kDisabled);
        if (_onAttemptRewardCollectDelegate != null)
        {
            // Sends the reward id, or "NoCollectButton" when there is no quest.
            _onAttemptRewardCollectDelegate(_collectButton.gameObject.name);
        }
    }

    public void Hide(OnAnimationCompleted callback)
    {
        _callback = callback;
        _appearTweenGroup.Play(false);
    }

    void AnimationFinished(MonoBehaviour tweenGroup)
    {
        if (_callback != null)
        {
            _callback(this);
        }
    }

    void CloseClicked(GameObject gameObject)
    {
        _stateManager.HideUI(this.gameObject);
    }

    /// <summary>
    /// Does nothing when no texture is loaded. Otherwise it also clears the UITexture, so the
    /// texture never points at an unloaded asset.
    /// </summary>
    private void CleanLoadedTexture()
    {
        if (_loadedTexture != null)
        {
            _assetManager.UnloadAsset(_loadedTexture);
            _loadedTexture = null;
            _nonWizardAdvisior.mainTexture = null;
        }
    }

    public void RegisterOnCollectPressed(OnAttemptRewardCollectDelegate callback)
    {
        _onAttemptRewardCollectDelegate -= callback;
        _onAttemptRewardCollectDelegate += callback;
    }

    /// <summary>
    /// Loads commander_fullsize_N, or troop_fullsize_N when troop is true. It then sizes the
    /// UITexture to the image's own pixel size and places it vertically from that height.
    /// </summary>
    private void SetNonWizardAdvisior(int imageId, bool troop = false)
    {
        CleanLoadedTexture();
        if (!troop)
        {
            _loadedTexture =
                _assetManager.LoadAsset("commanderImages/commander_fullsize_" + imageId, typeof(Texture2D)) as
                    Texture2D;    
        }
        else
        {
            _loadedTexture =
                _assetManager.LoadAsset("troopImages/troop_fullsize_" + imageId, typeof(Texture2D)) as
                    Texture2D;
        }
        
        _nonWizardAdvisior.mainTexture = _loadedTexture;
        _nonWizardAdvisior.color = Color.white;
        Vector3 pos = _nonWizardAdvisior.transform.localPosition;
        // y is half the image height minus 233. For example, a 600-pixel-high image gives y = 300
        // - 233 = 67, and each extra pixel of height raises it by half a pixel.
        _nonWizardAdvisior.transform.localPosition = new Vector3(pos.x, (_loadedTexture.height * 0.5f) - 233, pos.z);
        //  Need to force to original size
        _nonWizardAdvisior.width = _loadedTexture.width;
        _nonWizardAdvisior.height = _loadedTexture.height;

    }

    private void SetAdvisor(string advisorName)
    {
        // Only y and z of the current position are kept; each branch below sets its own x.
        var btmRow = _nonWizardAdvisior.gameObject.transform.localPosition;
        
        // Names are compared case-sensitively, so "Corban" takes the wizard fallback. "watchmen"
        // loads troop image 2 rather than commander image 2.
        if ("corban".Equals(advisorName))
        {
            _wizard.gameObject.SetActive(false);
            _nonWizardAdvisior.gameObject.SetActive(true);
            _nonWizardAdvisior.gameObject.transform.localPosition = new Vector3(78, btmRow.y, btmRow.z);
            _nonWizardAdvisior.enabled = true;
            SetNonWizardAdvisior(4);
        }
        else if ("merek".Equals(advisorName))
        {
            _wizard.gameObject.SetActive(false);
            _nonWizardAdvisior.gameObject.SetActive(true);
            _nonWizardAdvisior.gameObject.transform.localPosition = new Vector3(122, btmRow.y, btmRow.z);
            _nonWizardAdvisior.enabled = true;
            SetNonWizardAdvisior(1);
        }
        else if ("trellan".Equals(advisorName))
        {
            _wizard.gameObject.SetActive(false);
            _nonWizardAdvisior.gameObject.SetActive(true);
            _nonWizardAdvisior.gameObject.transform.localPosition = new Vector3(122, btmRow.y, btmRow.z);
            _nonWizardAdvisior.enabled = true;
            SetNonWizardAdvisior(2);
        }
        else if ("prailens".Equals(advisorName))
        {
            _wizard.gameObject.SetActive(false);
            _nonWizardAdvisior.gameObject.SetActive(true);
            _nonWizardAdvisior.gameObject.transform.localPosition = new Vector3(122, btmRow.y, btmRow.z);
            _nonWizardAdvisior.enabled = true;
            SetNonWizardAdvisior(5);
        }
        else if ("watchmen".Equals(advisorName))
        {
            _wizard.gameObject.SetActive(false);
            _nonWizardAdvisior.gameObject.SetActive(true);
            _nonWizardAdvisior.gameObject.transform.localPosition = new Vector3(122, btmRow.y, btmRow.z);
            _nonWizardAdvisior.enabled = true;
            SetNonWizardAdvisior(2, true);
        }
        else
        {
            // Reached by "Wizard" and any other unmatched name. This branch hides the texture but
            // does not unload it; that waits for the next load or for ReturnUIToCache.
            _nonWizardAdvisior.gameObject.SetActive(false);
            _nonWizardAdvisior.gameObject.transform.localPosition = new Vector3(122, btmRow.y, btmRow.z);
            _wizard.gameObject.SetActive(true);
        }
    }

    private void UpdateUI()
    {
        if (_currentQuest != null)
        {
            // The advisor comes from the quest's Character value.
            SetAdvisor(_currentQuest.Character);
            _currentQuestNumber.gameObject.SetActive(true);
            _currentQuestNumber.text = string.Format(L10NUtils.Localize("obj_number_tile"), L10NUtils.LocalizeNumber(_currentQuest.QID));
            _collectButton.gameObject.name = _currentQuest.RewardId;
            _currentQuestTitle.text = L10NUtils.Localize(_currentQuest.Title);
            _currentQuestDesc.text = L10NUtils.Localize(_currentQuest.Description);
            _currentQuestDescComplete.text = L10NUtils.Localize(_currentQuest.Description);
            _currentQuestHint.text = L10NUtils.Localize(_currentQuest.Requirements);

            _grid.gameObject.SetActive(true);
            // Gold is hidden for every quest. Each other reward group shows only when its amount
            // is above 0; for example, SilverAmount 0 hides the silver group, though its label
            // still gets "0".
            _goldGroup.SetActive(false);

            int _silverAmt = _currentQuest.RewardChoice.SilverAmount;
            _silverGroup.SetActive(_silverAmt > 0);
            _rewardSilver.text = L10NUtils.LocalizeNumber(_silverAmt);

            int _xpAmt = _currentQuest.RewardChoice.XpAmount;
            _xpGroup.SetActive(_xpAmt > 0);
            _rewardXP.text = L10NUtils.LocalizeNumber(_xpAmt);

            int _foodAmt = _currentQuest.RewardChoice.FoodAmount;
            _foodGroup.SetActive(_foodAmt > 0);
            _rewardFood.text = L10NUtils.LocalizeNumber(_foodAmt);

            int _timberAmt = _currentQuest.RewardChoice.TimberAmount;
            _timberGroup.SetActive(_timberAmt > 0);
            _rewardTimber.text = L10NUtils.LocalizeNumber(_timberAmt);
            
            int _stoneAmt = _currentQuest.RewardChoice.StoneAmount;
            _stoneGroup.SetActive(_stoneAmt > 0);
            _rewardStone.text = L10NUtils.LocalizeNumber(_stoneAmt);

            int _oreAmt = _currentQuest.RewardChoice.OreAmount;
            _oreGroup.SetActive(_oreAmt > 0);
            _rewardOre.text = L10NUtils.LocalizeNumber(_oreAmt);

            // A non-null reward id means the quest is completed. In that case the collect button
            // is shown, reset to normal, and the complete group replaces the underway group.
            bool isCompleted = _currentQuest.RewardId != null;
            _collectButton.gameObject.SetActive(isCompleted);
            if (isCompleted)
            {
                _collectButton.ForceState(UINetworkImageButton.State.kNormal );
            }
            // Runs after every reward group has been toggled, so the grid lays out their final
            // active state.
            _grid.Reposition(true);
            
            _completeGroupGO.SetActive(isCompleted);
            _underwayGroupGO.SetActive(!isCompleted);
        }
        else
        {
            // "Wizard" matches none of SetAdvisor's names, so the wizard bust is shown.
            SetAdvisor("Wizard");
            _currentQuestNumber.gameObject.SetActive(false);
            _grid.gameObject.SetActive(false);
            // This placeholder name is what Collect would forward, but the button is hidden just
            // below.
            _collectButton.gameObject.name = "NoCollectButton";
            _currentQuestTitle.text = L10NUtils.Localize("obj_none_title");
            _currentQuestDesc.text = L10NUtils.Localize("obj_none_desc_long");
            _currentQuestDescComplete.text = L10NUtils.Localize("obj_none_desc_long");
            _currentQuestHint.text = L10NUtils.Localize("obj_none_requires");

            _collectButton.gameObject.SetActive(false);      
            
            _completeGroupGO.SetActive(false);
            _underwayGroupGO.SetActive(true);
        }
        
    }

    #region IIUIManaged implementation
    public void InitUIFromCache(params object[] args)
    {
        _collectButton.ForceState(UINetworkImageButton.State.kNormal );
        // Loads the wizard bust on every init. ReturnUIToCache unloads it, so the two calls must
        // stay paired.
        _wizard.mainTexture = _assetManager.LoadAsset("commanderImages/advisor_bust_01", typeof(Texture2D)) as Texture2D;
    }

    public void ShowUI(OnAnimationCompleted callback)
    {
        if (_mediator != null)
        {
            ((QuestsScreenMediator) _mediator).RefreshCurrentQuest();
        }
        Show(callback);
    }

    public void HideUI(OnAnimationCompleted callback)
    {
        Hide(callback);
        // The quest is cleared as soon as the hide tween starts, not when it finishes. Labels keep
        // their text until the next UpdateUI.
        _currentQuest = null;
    }

    public void ReturnUIToCache()
    {
        CleanLoadedTexture();
        _assetManager.UnloadAsset(_wizard.mainTexture);
        _wizard.mainTexture = null;
    }
    #endregion
}
