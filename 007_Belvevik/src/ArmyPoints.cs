/*
 * Draws an army-size bar as two stacked sprites plus a "current / max" label. The public SetData
 * overloads turn integer counts into fractions of max and pass them to the private SetData. That
 * method picks the colours, shows or hides the background bar and sets both fill amounts for the
 * given state. The overloads then write the label, and those taking newValue print it there while
 * the bars still use value.
 */
using UnityEngine;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.StateManager.API;

public class ArmyPoints:MonoBehaviour
{
	/// <summary>
	/// Chooses how the private SetData lays out the two bars; only INJURED, INCREASE and DECREASE
	/// show the background bar.
	/// </summary>
	public enum ArmyPointsState
	{
		APS_INACTIVE,
		APS_NORMAL,
		APS_INJURED,
		APS_INCREASE,
		APS_DECREASE
	}

	[SerializeField] private UILabel _armyPoints;
	
	[SerializeField] private UISprite _foregroundProgressBar;
	[SerializeField] private UISprite _backgroundProgressBar;
	[SerializeField] private UIEventListener _eventListener;

	public UIEventListener GetEventListener()
	{
		return _eventListener;
	}

	/// <summary>
	/// Disables only the UIImageButton component on the listener's object, so the object itself
	/// stays visible.
	/// </summary>
	public void DisableButton()
	{
		this._eventListener.GetComponent<UIImageButton>().enabled = false;
	}
	
	/// <summary>
	/// percentage and deltaPercentage are fractions of max. With percentage 0.25 and
	/// deltaPercentage 0.1, INCREASE gives foreground 0.25 and background 0.35, so the gain shows
	/// past the current value. DECREASE and INJURED give foreground 0.15 and background 0.25, so
	/// the lost part shows behind it in the decrease or injured colour.
	/// </summary>
	private void SetData(ArmyPointsState state, float percentage, float deltaPercentage = 0)
	{
		switch( state )
		{
			// An inactive bar uses the decrease colour on the single foreground bar and ignores
			// deltaPercentage.
			case ArmyPointsState.APS_INACTIVE:
				_backgroundProgressBar.gameObject.SetActive( false );
				_foregroundProgressBar.color = Belvevik.Shared.Utility.Utilities.KOTR_ArmySize_Decrease;
				_foregroundProgressBar.fillAmount = percentage;
			break;
			
			case ArmyPointsState.APS_NORMAL:
				_backgroundProgressBar.gameObject.SetActive( false );
				
				_foregroundProgressBar.color = Belvevik.Shared.Utility.Utilities.KOTR_ArmySize;
				_foregroundProgressBar.fillAmount = percentage;
			break;
			
			case ArmyPointsState.APS_INJURED:
				_backgroundProgressBar.gameObject.SetActive( true );
				
				_foregroundProgressBar.color = Belvevik.Shared.Utility.Utilities.KOTR_ArmySize;
				_backgroundProgressBar.color = Belvevik.Shared.Utility.Utilities.KOTR_ArmySize_Injured;
				
				_foregroundProgressBar.fillAmount = percentage - deltaPercentage;
				
				_backgroundProgressBar.fillAmount = percentage;
			break;
			
			case ArmyPointsState.APS_INCREASE:
				_backgroundProgressBar.gameObject.SetActive( true );
				
				_foregroundProgressBar.color = Belvevik.Shared.Utility.Utilities.KOTR_ArmySize;
				_backgroundProgressBar.color = Belvevik.Shared.Utility.Utilities.KOTR_ArmySize_Increase;

				_foregroundProgressBar.fillAmount = percentage;
				_backgroundProgressBar.fillAmount = percentage + deltaPercentage;
			break;
			
			case ArmyPointsState.APS_DECREASE:
				_backgroundProgressBar.gameObject.SetActive( true );
				
				_foregroundProgressBar.color = Belvevik.Shared.Utility.Utilities.KOTR_ArmySize;
				_backgroundProgressBar.color = Belvevik.Shared.Utility.Utilities.KOTR_ArmySize_Decrease;

				_foregroundProgressBar.fillAmount = percentage - deltaPercentage;
				_backgroundProgressBar.fillAmount = percentage;
			break;
		}
	}
	
	/// <summary>
	/// deltaAbsolute becomes a fraction of max, so 20 of 200 becomes 0.1. Integer arguments select
	/// this overload rather than the float one, so a ready fraction must be passed as a float.
	/// </summary>
	public void SetData(ArmyPointsState state, int value, int max, int deltaAbsolute, int newValue)
	{
		SetData( state, (float)value / (float)max, (float)deltaAbsolute / max);
		
		_armyPoints.text = string.Format( "{0} / {1}", L10NUtils.LocalizeNumber( newValue ), L10NUtils.LocalizeNumber( max ));
	}
	
	/// <summary>
	/// deltaPercentage is passed through unchanged, as it is already a fraction of max.
	/// </summary>
	public void SetData(ArmyPointsState state, int value, int max, float deltaPercentage, int newValue)
	{
		SetData( state, (float)value / (float)max, deltaPercentage);
		
		_armyPoints.text = string.Format( "{0} / {1}", L10NUtils.LocalizeNumber( newValue ), L10NUtils.LocalizeNumber( max ));
	}
	
	/// <summary>
	/// Same as the newValue overload, except that the label shows value itself.
	/// </summary>
	public void SetData(ArmyPointsState state, int value, int max, int deltaAbsolute)
	{
		SetData( state, (float)value / (float)max, (float)deltaAbsolute / (float)max);
		
		_armyPoints.text = string.Format( "{0} / {1}", L10NUtils.LocalizeNumber( value ), L10NUtils.LocalizeNumber( max ));
	}
	
	public void SetData(ArmyPointsState state, int value, int max, float deltaPercentage)
	{
		SetData( state, (float)value / (float)max, deltaPercentage);
		
		_armyPoints.text = string.Format( "{0} / {1}", L10NUtils.LocalizeNumber( value ), L10NUtils.LocalizeNumber( max ));
	}
}
