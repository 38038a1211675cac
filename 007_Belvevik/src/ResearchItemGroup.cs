/*
 * Drives the research panel for one recipe. SetData chooses between an in-progress view, with a
 * progress bar, the remaining time and a speed-up price, and a not-started view. The not-started
 * view shows either a queue-full notice or the silver cost with its affordability. Start and
 * speed-up clicks are passed on through OnDoResearch and OnSpeedUpResearch with the recipe from
 * the last SetData, so they pass null before the first SetData. The two Reset methods return the
 * buttons to their normal state.
 */
using UnityEngine;

using System;

using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Items;

using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

using Resources = Belvevik.Kotr.Model.Resources;

public class ResearchItemGroup : MonoBehaviour {

	#region MEMBERS

	public UIEventListener getResourcesButtonEL;

	[SerializeField]
	private UISprite _costResourceIcon;

	[SerializeField]
	private UILabel _researchCost;
	[SerializeField]
	private UILabel _researchNoStartedTime;

	[SerializeField]
	private GameObject _queueFullGroup;

	[SerializeField]
	private GameObject _costGroup;

	[SerializeField]
	private GameObject _canAffordGroup;

	[SerializeField]
	private GameObject _cannotAffordGroup;

	[SerializeField]
	private GameObject _researchInProgressGroup;

	[SerializeField]
	private UILabel _researchInProgressTime;

	[SerializeField]
	private UIEventListener _startResearchButtonEL;

	[SerializeField]
    private PremiumButton _speedUpButton;

	[SerializeField]
	private UINetworkImageButton _startResearchButton;

	[SerializeField]
	private SimpleProgressBar _progressBar;

	/// <summary>
	/// Stored by SetData and read later by UpdateCosts to compare the cost against the matching
	/// resource amount.
	/// </summary>
	private Resources _currentResources;
	private Recipe _recipe;

	#endregion

	#region PUBLIC TYPES

	public delegate void DoResearchDelegate( Recipe recipe );
	public DoResearchDelegate OnDoResearch;
	public delegate void SpeedUpResearchDelegate( Recipe recipe );
	public SpeedUpResearchDelegate OnSpeedUpResearch;

	#endregion

	#region PRIVATE METHODS

	private void Awake() {
		_startResearchButtonEL.onClick += DoResearch;
		_speedUpButton.OnClick += SpeedUpResearch;
	}
	
	private void DoResearch( GameObject obj ) {
		if ( OnDoResearch != null ) {
			OnDoResearch( _recipe );
		}
	}
	
	private void SpeedUpResearch( GameObject obj ) {
		if ( OnSpeedUpResearch != null ) {
			OnSpeedUpResearch( _recipe );
		}
	}

	#endregion

	public void SetData( Recipe recipe, Resources res, bool queueFull ) {

		_recipe = recipe;
		_currentResources = res;

        // A recipe that is researched and not researching matches neither branch, so every group
        // stays as it was.
        if (recipe.IsResearching)
        {

            _queueFullGroup.SetActive(false);
            _costGroup.SetActive(false);
            _cannotAffordGroup.SetActive(false);
            _canAffordGroup.SetActive(false);
			_researchInProgressGroup.SetActive( true );
			
			// The bar shows the complement of ResearchProgress, so a value of 0.25 gives 0.75.
			_progressBar.Progress = ( 1 - recipe.ResearchProgress );
			
			_researchInProgressTime.text = L10NUtils.LocalizeTimePretty( recipe.ResearchTimeRemaining );

            _speedUpButton.PremiumButtonType = PremiumButton.ButtonType.Speedup;
            _speedUpButton.PremiumValue = recipe.GetSpeedupCost();
        }
        else if (!recipe.IsResearched)
        {
            _researchInProgressGroup.SetActive(false);
            // A full queue shows its notice in place of the cost group and hides both afford
            // groups.
            _queueFullGroup.SetActive(queueFull);
            _costGroup.SetActive(!queueFull);

            if (queueFull)
            {
                _cannotAffordGroup.SetActive(false);
                _canAffordGroup.SetActive(false);
            }
            else
            {
                _researchNoStartedTime.text = L10NUtils.LocalizeTimePretty(recipe.ResearchTime);
				// Research is always priced in silver on this path.
				UpdateCosts( ResourceTypes.SILVER, recipe.ResearchCost );
            }
        }
	}
	
	public void ResetStartResearchButton() {
		// Ends the button's network activity before setting it back to its normal state.
		_startResearchButton.OnNetworkActivityComplete();
		_startResearchButton.SetState( UINetworkImageButton.State.kNormal );
	}
	
	public void ResetSpeedupButton() {
		_speedUpButton.ResetButton();
	}
	
	private void UpdateCosts( ResourceTypes type, int cost ) {

		// Without resources, the cost label and the afford groups keep their previous state.
		if ( _currentResources == null ) {
			return;
		}

		_researchCost.text = L10NUtils.LocalizeNumber( cost );
		
		int have = 0;
		// A type with no case leaves have at 0, so any positive cost shows as unaffordable.
		switch ( type ) {
			case ResourceTypes.SILVER:
				Utilities.ChangeSprite( _costResourceIcon, "icon_18px_silver" );
				have = _currentResources.Silver;
				break;
			case ResourceTypes.FOOD:
				Utilities.ChangeSprite( _costResourceIcon, "icon_18px_food" );
				have = _currentResources.Food;
				break;
			case ResourceTypes.ORE:
				Utilities.ChangeSprite( _costResourceIcon, "icon_18px_ore" );
				have = _currentResources.Ore;
				break;
			case ResourceTypes.STONE:
				Utilities.ChangeSprite( _costResourceIcon, "icon_18px_stone" );
				have = _currentResources.Stone;
				break;
			case ResourceTypes.TIMBER:
				Utilities.ChangeSprite( _costResourceIcon, "icon_18px_timber" );
				have = _currentResources.Timber;
				break;
		}
		
		// A cost equal to the amount held counts as affordable: a cost of 500 with 500 silver
		// shows the afford group, while 400 silver shows the cost in red.
		if ( cost <= have ) {
			
			_cannotAffordGroup.SetActive( false );
			_canAffordGroup.SetActive( true );
			
			_researchCost.color = Color.white;
		} else {
			
			_cannotAffordGroup.SetActive( true );
			_canAffordGroup.SetActive( false );
			
			_researchCost.color = Utilities.KOTR_Red_Color;
		}
	}
}
