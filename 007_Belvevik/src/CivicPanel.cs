/*
 * Shows a district's worker panel: the worker count, the recruiting progress and time, and buttons
 * that open the tech tree or the worker screen through the UI state manager. The state manager
 * caches the panel, calls InitUIFromCache with the district id to build a CivicPanelMediator, and
 * drives ShowUI and HideUI with completion callbacks. The mediator is expected to push data
 * through SetAll and the other setters.
 */
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Services.Tutorial;
using Belvevik.Kotr.Services.ClientConfig;
using Belvevik.Kotr.View.Settlement.Mediators;
using Belvevik.Kotr.View.Settlement.UI.API;
using Belvevik.Lumberjack;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client;
using UnityEngine;

public class CivicPanel : MediatedUi, IUIManaged, ICivicPanel
{
	// Public values
	public UILabel _workerCount;
	public UILabel _districtName;
	public UILabel _recruitingTimeQTY;
	
	public GameObject _noRecruitmentGroup;
	public GameObject _workersRecruitingGroup;
	public ProgressBar _recruitProgressBar;
	
	public UIImageButton _recruitButton;
	public UIImageButton _sideRecruitButton;
	public UIImageButton _buildButton;
	public UIImageButton _queueButton;
	public TweenGroup _showHideGroup;
	public GameObject _recruitWorkersButtonTutorialArrow;
	
	public GameObject _tutorialRecruitHighlight;
	
	private TutorialManager _tutorialManager;

	private bool _tutorialActive;
	
	private IUIStateManager _stateManager;

	public void SetDistrictName(string districtName)
	{
		_districtName.text = districtName;
	}
	
	private void Start()
    {
			
		_stateManager = ClientSingleton.Instance.UIStateManager;

		// Both recruit buttons share one handler, and the state manager is fetched first because
		// every click handler depends on it.
		UIEventListener.Get(_buildButton.gameObject).onClick += BuildButtonClick;
        UIEventListener.Get(_recruitButton.gameObject).onClick += RecruitButtonClick;
        UIEventListener.Get(_sideRecruitButton.gameObject).onClick += RecruitButtonClick;
    }

    private void BuildButtonClick(GameObject go)
    {
        GameObject techTree = _stateManager.InstantiateUI("TechTree");
 
        _stateManager.ShowUI(techTree);
    }

    private void RecruitButtonClick(GameObject go)
    {
        GameObject workerInfo = _stateManager.InstantiateUI("WorkerScreen");
        
        _stateManager.ShowUI(workerInfo);
    }

    public void SetAll(float recruitProgress, long recruitingTime, long totalWorkers, long populationCap)
    {
        // A positive recruitingTime means a worker is queued, so the recruiting group replaces the
        // no-recruitment group; zero or less reverses the swap.
        bool hasAWorkerInQueue = recruitingTime > 0;
        NGUITools.SetActive(_workersRecruitingGroup, hasAWorkerInQueue);
        NGUITools.SetActive(_noRecruitmentGroup, !hasAWorkerInQueue);
        _recruitProgressBar.ProgressUpdate(recruitProgress);
        // The counts are narrowed from long to int for display.
        SetWorkerCount((int)totalWorkers, (int)populationCap);
        SetRecruitingTime(recruitingTime);
    }

    public void SetWorkerCount(int workerCount, int districtWorkerCap)
    {
		// Zero workers picks the red color code and any positive count picks white; the localized
		// format takes the color, the count and the cap in that order.
		_workerCount.text = string.Format(L10NUtils.Localize("radial_workers_pop"), workerCount > 0 ? Utilities.COLOR_White : Utilities.COLOR_Red, L10NUtils.LocalizeNumber(workerCount), L10NUtils.LocalizeNumber(districtWorkerCap));
    }

    public void SetRecruitingTime(long recruitingTime)
    {
		// A time of zero or less shows the indefinite label instead of a formatted duration.
		_recruitingTimeQTY.text = recruitingTime > 0 ? L10NUtils.LocalizeTime(recruitingTime, false) : L10NUtils.Localize("indefinite_label");
	}

	public void InitUIFromCache(params object[] args) 
	{
		// A new mediator is created on every call, while the tutorial manager is fetched only
		// once.
		_mediator = new CivicPanelMediator(this);
		UpdateInterval = 1f;
		
		if (_tutorialManager == null) {
			_tutorialManager = ClientSingleton.Instance.TutorialManager;
		}
		// args[0] = DistrictID; 
		_districtName.text = L10NUtils.Localize("settlement_district_" + (string)args[0]);
	}
	
	public void ShowUI(OnAnimationCompleted callback)
    {
        // The animation callback's target and method are rebound as a TweenGroup completion
        // delegate, so both delegate types must share a signature and callback must not be null;
        // each call replaces any earlier onFinished.
        _showHideGroup.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        _showHideGroup.Play(true);
    }
	
	public void HideUI(OnAnimationCompleted callback)
    {
        _showHideGroup.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        // Playing backward hides the panel, and the callback fires when all the tweens finish.
        _showHideGroup.Play(false);
    }
	
	/// <summary>
	/// This method is called when the object is removed from the state manager's cache.
	/// </summary>
	public void ReturnUIToCache() {
	}
}
