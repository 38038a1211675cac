/*
 * Draws one recipe entry in a scrolling recipe list and reports clicks back to that list. SetData
 * copies the recipe, selection flag, index and callback from RecipeListItemData. It then colours
 * the labels, icon and background by whether the recipe is researched and has materials for at
 * least one level. Hover and click only change the selection state and call ChangeBG. The callback
 * fires when an unselected entry is clicked, and the entry is deselected only by a later SetData
 * with IsSelected false.
 */
using UnityEngine;


using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Services;

using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

public class RecipeListItemData {
	
	public Recipe Recipe;
	public bool IsSelected;
	public int RecipeIndex;
	public RecipeListItem.RecipeSelectedIndex Callback;
}

public class RecipeListItem : MonoBehaviour, IDigitScrollWidget {
	
	#region MEMBERS

	[SerializeField]
	private UILabel _itemTitleLabel;

	[SerializeField]
	private UILabel _itemClassLabel;

	[SerializeField]
	private UILabel _buffLabel;

	[SerializeField]
	private UISprite _BG;

    [SerializeField]
    private UISprite _lockedIcon;

	[SerializeField]
	private UIEventListener _listener;

	[SerializeField]
	private CraftSpriteController _icon;

	private Recipe _recipe;
	private int _recipeIndex;
	private bool _selected;
	private bool _isOver;
	private bool _researchedAndHaveMaterials;
	
	private const string bg_unavailable = "craft_recipe_locked";
	private const string bg_available = "craft_recipe_available";
	private const string bg_selected = "craft_recipe_selected";
	
	#endregion
	
	#region PUBLIC TYPES
	
	public delegate void RecipeSelectedIndex( int selectedRecipeIndex, Recipe selectedRecipe );
	
	#endregion
	
	#region IDigitScrollWidget
	
	/// <summary>
	/// Holds the list's callback, which receives this entry's index and recipe when it is selected.
	/// </summary>
	RecipeSelectedIndex _selectedCallback;
	public int Index { get; set; }
	public GameObject GameObject { get { return gameObject; } }

	#endregion
	
	#region PRIVATE METHODS
		
	
	#region UNITY

	private void Awake() {
		// Awake runs once per component, so a recycled row keeps a single click handler.
		_listener.onClick += HandleSelection;
	}
	
	#endregion
	
	/// <summary>
	/// Selection or hover takes priority over availability. Otherwise the locked sprite shows
	/// unless the recipe is researched and has materials for at least one level.
	/// </summary>
	private void ChangeBG() {
		if ( _selected || _isOver ) {
			_BG.spriteName = bg_selected;
		} else {
			
			if ( _researchedAndHaveMaterials ) {
				_BG.spriteName = bg_available;
			} else {
				_BG.spriteName = bg_unavailable;
			}
		}
	}
	
	/// <summary>
	/// Receives NGUI's OnHover message, so moving the pointer off the entry restores the selected
	/// or availability background.
	/// </summary>
	private void OnHover( bool isOver ) {
		_isOver = isOver;
		ChangeBG();
	}
	
	private void HandleSelection( GameObject go ) {
		
		// Clicking an entry that is already selected only redraws the background and does not call
		// back again.
		if ( !_selected ) {
			_selected = true;
			if ( _selectedCallback != null ) {
				_selectedCallback( _recipeIndex, _recipe );
			}
		}
		
		ChangeBG();
	}

	private string GetItemClass( CommanderItemInfo info ) {
		string key = "crafting_item_type_";

		if ( info.SlotType == SlotType.HAND ) {
			if ( info.IsTwoHanded ) {
				key += "two_handed";
			} else {
				key += "one_handed";
			}
		} else {
			// Slots other than hands use the enum number padded to four digits, the same key
			// scheme that CraftingChestContentRow uses.
			key += string.Format( "{0:D4}", ( int )info.SlotType );
		}

		return L10NUtils.Localize( key );
	}

	#endregion
	
	#region PUBLIC METHODS
	
	public void SetupDragPanel( UIDraggablePanel panel ) {
		gameObject.AddComponent<UIDragPanelContents>().draggablePanel = panel;
	}

	public void Init() {
	}

	private bool SomeLevelHasNeededMaterials()
	{
		// True only when the recipe is researched and at least one entry of ItemLevelAvailability
		// is true, so an empty list gives false.
		return ( _recipe.IsResearched && _recipe.ItemLevelAvailability.Contains( true ) );
	}

	public void SetData( object data ) {
		
		RecipeListItemData recipeData = ( RecipeListItemData )data;
		
		_recipe = recipeData.Recipe;
		_selected = recipeData.IsSelected;
		_researchedAndHaveMaterials = SomeLevelHasNeededMaterials();
		
		ChangeBG();
		
		if ( _researchedAndHaveMaterials ) {
			_itemTitleLabel.color = Utilities.KOTR_Parchement_Brown;
			_itemClassLabel.color = Utilities.KOTR_Parchement_Light_Brown;
			_buffLabel.color = Utilities.KOTR_DarkGreen_Color;
		} else {
			_itemTitleLabel.color = _buffLabel.color = _itemClassLabel.color = Utilities.KOTR_Grey_Color;
		}

		_itemTitleLabel.text = string.Format( L10NUtils.Localize( "crafting_set_and_item_format" ), L10NUtils.Localize( string.Format( "crafting_sets_name_{0:D4}", _recipe.Item.CommanderItemInfo.Set.Id ) ), L10NUtils.Localize( string.Format( "crafting_item_name_{0:D4}", _recipe.Item.ItemId ) ) );
		_itemClassLabel.text = GetItemClass( _recipe.Item.CommanderItemInfo );

		string desc = "";
		// Only the first buff is described, so Buffs must hold at least one entry; its three parts
		// are joined with ", ".
		desc += Utilities.CraftingBuffAppliesToLocale( _recipe.Item.CommanderItemInfo.Buffs[ 0 ] );
		desc += ", " + Utilities.CraftingBuffScenarioToLocale( _recipe.Item.CommanderItemInfo.Buffs[ 0 ] );
		desc += ", " + Utilities.CraftingBuffValueToLocale( _recipe.Item.CommanderItemInfo.Buffs[ 0 ] );
		_buffLabel.text = desc;
		
		_recipeIndex = recipeData.RecipeIndex;
		// Removing the callback before adding it stops the same delegate from being attached twice
		// when a recycled row receives it again.
		_selectedCallback -= recipeData.Callback;
		_selectedCallback += recipeData.Callback;
		
		_icon.GrayScale = !_researchedAndHaveMaterials;
		_icon.SetupItem( _recipe.Item );

        // The lock icon depends on research state alone, while the greying above also depends on
        // materials.
        _lockedIcon.gameObject.SetActive( !recipeData.Recipe.IsResearched );
	}
	
	public void UpdateData( object data ) {
		SetData( data );
	}
	
	#endregion
}
