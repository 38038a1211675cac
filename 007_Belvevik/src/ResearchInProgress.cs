/*
 * Shows the remaining time, progress and speed-up cost of running research, or hides all three
 * with ClearData. Awake creates the speed-up button, so GetPremiumButton, ClearData and SetData
 * all rely on Awake having run first.
 */
using UnityEngine;

using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

public class ResearchInProgress : MonoBehaviour
{
	[SerializeField] private UILabel _timeLabel;
	[SerializeField] private SimpleProgressBar _progressBar;
	[SerializeField] private PrefabInstantiator _speedupButtonHolder;
	
	private PremiumButton _speedupButton;
	
	private void Awake()
	{
		_speedupButton = _speedupButtonHolder.InstantiatePrefab<PremiumButton>();
		_speedupButton.PremiumButtonType = PremiumButton.ButtonType.Speedup;
	}
	
	public PremiumButton GetPremiumButton()
	{
		return _speedupButton;
	}
	
	public void ClearData()
	{
		_timeLabel.gameObject.SetActive(false);
		_progressBar.gameObject.SetActive(false);
		_speedupButton.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// The three parts are shown again before they are filled, so this undoes ClearData.
	/// </summary>
	public void SetData(long timeRemaining, float progress, int speedupCost)
	{
		_timeLabel.gameObject.SetActive(true);
		_progressBar.gameObject.SetActive(true);
		_speedupButton.gameObject.SetActive(true);
	
		_timeLabel.text = L10NUtils.LocalizeTime(timeRemaining);
		_progressBar.Progress = progress;
		_speedupButton.PremiumValue = speedupCost;
	}
}
