using System;
using UnityEngine;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Events;
using Belvevik.Shared.Utility;

public class HealingCommanderBar : MonoBehaviour
{
	#region Private Members
	[SerializeField]
	private UILabel	_label;
	[SerializeField]
	private SimpleProgressBar _progressBar;
	
	private CommanderData _data;
	#endregion

	#region Private Methods
	/// <summary>
	/// Empty unless the commander is healing, so the label clears otherwise.
	/// </summary>
	private string GetProgressBarText(CommanderData data)
	{
		string finalText = string.Empty;
		if(data != null && data.Commander != null && data.Commander.IsHealing)
		{
			// Total heal time for roster commander totalled from its commander when commander is placed in roster.
			// Total heal time for server/map commander totalled from its troops when commander takes damage.
			if(data.IsRostered)
			{
				finalText = "commander_states_title_healing".Localize() + " " + Math.Max(0, data.Commander.HealingTimeLeft).LocalizeTime(false);
			}
			else
			{
				finalText = Math.Max(0, data.Commander.TotalHealTime).LocalizeTime(false);
			}
		}

		return finalText;
	}

	private float CalculateProgress(CommanderData data)
	{
		// Opposite of completion/injured progress since we count down
		float progress = 0;
		// The bar shrinks as healing advances; e.g. completion 0.25 draws 0.75.
		if(data != null && data.Commander != null && data.Commander.IsHealing)
		{
			if(data.IsRostered)
			{
				progress = 1f - data.Commander.HealingCompletion;
			}
			else
			{
				progress = 1f - data.Commander.InjuredPercentage;
			}
		}
		
		return progress;
	}
	#endregion

	public void SetData(CommanderData data)
	{
		_data = data;
		_label.text = GetProgressBarText(_data);
		_progressBar.Progress = CalculateProgress(_data);
	}
	void Update()
	{
		// Refreshes only while injured; after healing ends the last drawn values stay until
		// SetData is called.
		if(_data != null && _data.Commander != null && _data.Commander.IsInjured)
		{
			_label.text = GetProgressBarText(_data);
			_progressBar.Progress = CalculateProgress(_data);
		}
	}
}
