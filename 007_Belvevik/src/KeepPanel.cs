/*
 * Panel that shows the keep's troop and recruitment state. Start caches the UI state manager and
 * wires the build button to the tech tree and both recruit buttons to the military screen.
 * InitUIFromCache expects the district id as its first argument; it attaches a KeepPanelMediator
 * and sets the localized district name. The Set methods then update counts, progress and timing.
 * ShowUI and HideUI play the show/hide tween forward or backward and call the given callback when
 * it finishes.
 */
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Services.ClientConfig;
using Belvevik.Kotr.View.Settlement.Mediators;
using Belvevik.Kotr.View.Settlement.UI.API;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using UnityEngine;

public class KeepPanel : MediatedUi, IUIManaged, IKeepPanel
{
    public UILabel _idleTroopsCount = null;
    public UILabel _districtName = null;
    public UILabel _troopsRecruitingQTY = null;
    public UILabel _recruitingTimeQTY = null;
    public ProgressBar _recruitProgressBar = null;
    public GameObject _noRecruitmentGroup = null;
    public GameObject _troopsRecruitingGroup = null;
    public UIImageButton _recruitButton = null;
    public UIImageButton _sideRecruitButton = null;
    public UIImageButton _buildButton = null;
    public UIImageButton _queueButton = null;
    public TweenGroup _showHideGroup = null;

    private IUIStateManager _stateManager;

    void Start()
    {
        _stateManager = ClientSingleton.Instance.UIStateManager;
        UIEventListener.Get(_buildButton.gameObject).onClick += BuildButtonClick;
        UIEventListener.Get(_recruitButton.gameObject).onClick += RecruitButtonClick;
        UIEventListener.Get(_sideRecruitButton.gameObject).onClick += RecruitButtonClick;
    }


    void BuildButtonClick(GameObject go)
    {
        var techScreen = _stateManager.InstantiateUI("TechTree");
        _stateManager.ShowUI(techScreen);
    }

    void RecruitButtonClick(GameObject go)
    {
        var militariScreen = _stateManager.InstantiateUI("MilitaryScreen");
        _stateManager.ShowUI(militariScreen);
    }

    public void SetDistrictName( string districtName )
    {
        _districtName.text = districtName;
    }

    public void SetAll( int idleTroopCount, float recruitProgress, long troopsRecruiting, long recruitingTime )
    {
        
        _recruitProgressBar.ProgressUpdate(recruitProgress);
        // Idle troops are written as a plain integer, while troops recruiting go through number
        // localization.
        _idleTroopsCount.text = string.Empty + idleTroopCount;

        SetTroopsRecruiting(troopsRecruiting);
        SetRecruitingTime(recruitingTime);
    }

    public void SetTroopsRecruiting( long troopsRecruiting )
    {
        _troopsRecruitingQTY.text = L10NUtils.LocalizeNumber(troopsRecruiting);
        // Exactly one of the recruiting and no-recruitment groups is active; a count of zero or
        // less shows the no-recruitment group.
        bool isRecruiting = (troopsRecruiting > 0);
        NGUITools.SetActive(_troopsRecruitingGroup, isRecruiting);
        NGUITools.SetActive(_noRecruitmentGroup, !isRecruiting);
    }
	
	public void SetRecruitingTime(long recruitingTime)
	{
		// A time of zero or less is shown as the localized indefinite label instead of a duration.
		_recruitingTimeQTY.text = recruitingTime > 0 ? L10NUtils.LocalizeTime(recruitingTime) : L10NUtils.Localize("indefinite_label");
	}

    public void InitUIFromCache(params object[] args)
    {
        this._mediator = new KeepPanelMediator(this);
        
        // args[0] must be a string; an empty array or an argument of another type throws here.
        this._districtName.text = L10NUtils.Localize("settlement_district_" + (string)args[0]);
        
        UpdateInterval = 1f;
    }
    
    public void ShowUI(OnAnimationCompleted callback)
    {
        // OnAnimationCompleted and TweenGroup.AllTweensCompleted are separate delegate types, so
        // the callback's target and method are rebound into the tween's type. A null callback or a
        // mismatched signature throws. The assignment replaces any earlier finish handler.
        this._showHideGroup.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        this._showHideGroup.Play(true);
    }
    
    public void HideUI(OnAnimationCompleted callback)
    {
        this._showHideGroup.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        this._showHideGroup.Play(false);
    }

    public void ReturnUIToCache()
    {
    }
}
