/*
 * Renders one chest-content row in a digit scroll list. The list hands each row a
 * CraftingChestContentRowData through SetData or UpdateData, and the row fills its sprite,
 * coloured name, level line and count from the wrapped ChestItem. Materials, crafting stones and
 * equipment each build their localization keys differently. Any other item type shows "?" for both
 * name and level.
 */
using UnityEngine;


using Belvevik.Kotr.Model.Items;

using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

public class CraftingChestContentRowData {
    public ChestItem item;
    public CraftingChestContentRowData( ChestItem newItem ) {
        item = newItem;
    }
}

public class CraftingChestContentRow : MonoBehaviour, IDigitScrollWidget {

	public static readonly string RES_ID = "ChestContentRow";

    /// <summary>
    /// {0:D4} zero-pads the id to four digits, so ItemId 7 gives the key crafting_mat_name_0007.
    /// </summary>
    private static readonly string MATERIAL_NAME_FMT = "crafting_mat_name_{0:D4}";
    private static readonly string ITEM_NAME_FMT = "crafting_item_name_{0:D4}";

    private static readonly string LEVEL_KEY = "building_panel_district_level";
    private static readonly string SLOT_TYPE_KEY_FMT = "crafting_item_type_{0:D4}";
    private static readonly string ONE_HANDED_KEY = "crafting_item_type_one_handed";
    private static readonly string TWO_HANDED_KEY = "crafting_item_type_two_handed";
    /// <summary>
    /// Every crafting stone takes its name from this fixed material id rather than from its own
    /// ItemId.
    /// </summary>
    private static readonly int CRAFTING_STONE_ID = 70;

	[SerializeField]
	private UIPanel _craftPanel;

	[SerializeField]
	private CraftSpriteController _craftSprite;

	[SerializeField]
	private UILabel _name;
	
	[SerializeField]
	private UILabel _level;
	
	[SerializeField]
	private UILabel _quantity;

	public UIPanel CraftPanel {
		get { return _craftPanel; }
	}
	

	#region IDigitScrollWidget
	
	#region DATA
	
	private CraftingChestContentRowData _data;
	
	public int Index { get; set; }
	public GameObject GameObject { get { return gameObject; } }
	
	#endregion
	
	#endregion

	#region UNITY METHODS

	private void Awake() { }
	
	#endregion
	
	#region IDigitScrollWidget IMPLEMENTATION


	public void Init() {
	}
	
	/// <summary>
	/// data must be a non-null CraftingChestContentRowData: any other type throws on the cast, and
	/// null throws at the first _data.item access.
	/// </summary>
	public void SetData( object data ) {
		
		_data = ( CraftingChestContentRowData )data;
        Debug.Log(string.Format(name + "SetData::'{0}' - '{1}'", data, _data));

        _craftSprite.SetupItem(_data.item);

        // Set data here.
        if ( _data.item.Type == ItemType.MATERIAL ) {
            string itemColor = Utilities.MaterialRarityTextColor(_data.item.Rarity);
            // The colour string opens the text and NGUI's [-] closes that colour, so the tint
            // stays inside this label's text.
            _name.text = itemColor + L10NUtils.Localize( string.Format( MATERIAL_NAME_FMT, _data.item.ItemId ) ) + "[-]";
            // Argument {2} is the colour, so the line reads colour, rarity name, " - ", the
            // localized level text, then [-].
            _level.text = string.Format( "{2}{0} - {1}[-]", L10NUtils.Localize( string.Format( "crafting_mat_rarity_{0:D4}", _data.item.Rarity ) ), string.Format( L10NUtils.Localize( LEVEL_KEY ), L10NUtils.LocalizeNumber( _data.item.Level ) ), itemColor);
        } else if (_data.item.Type == ItemType.CRAFTING_STONE) {
            string itemColor = Utilities.MaterialRarityTextColor(_data.item.Rarity);
            _name.text = itemColor + L10NUtils.Localize( string.Format( MATERIAL_NAME_FMT, CRAFTING_STONE_ID ) ) + "[-]";
            _level.text = string.Format( "{2}{0} - {1}[-]", L10NUtils.Localize( string.Format( "crafting_mat_rarity_{0:D4}", _data.item.Rarity ) ), string.Format( L10NUtils.Localize( LEVEL_KEY ), L10NUtils.LocalizeNumber( _data.item.Level ) ), itemColor );
        } else if ( _data.item.Type == ItemType.ITEM ) {
            string itemColor = Utilities.ItemSetTextColor( _data.item.CommanderItemInfo.Set.Id );
            _name.text = itemColor + L10NUtils.Localize( string.Format( ITEM_NAME_FMT, _data.item.ItemId ) ) + "[-]";
            
            string slotType = string.Empty;
            // Hand slots are split by IsTwoHanded, and every other slot uses its enum number
            // padded to four digits, so a value of 3 gives crafting_item_type_0003.
            if (_data.item.CommanderItemInfo.SlotType == SlotType.HAND) {
                slotType = L10NUtils.Localize(_data.item.CommanderItemInfo.IsTwoHanded ? TWO_HANDED_KEY : ONE_HANDED_KEY);
            } else {
                slotType = L10NUtils.Localize( string.Format( SLOT_TYPE_KEY_FMT, (int)_data.item.CommanderItemInfo.SlotType ) );
            }

            _level.text = string.Format( "{2}{0} - {1}[-]", slotType, string.Format( L10NUtils.Localize( LEVEL_KEY ), L10NUtils.LocalizeNumber( _data.item.Level ) ), itemColor );
        } else {
            _name.text = "?";
            _level.text = "?";
        }
        // The count is written in every branch, the unknown-type one included, as "x" followed by
        // the localized Count.
        _quantity.text = string.Format("x{0}", L10NUtils.LocalizeNumber( _data.item.Count ) );
	}
	
	/// <summary>
	/// A refresh runs the whole SetData path again, so the Debug.Log line also fires on each
	/// update.
	/// </summary>
	public void UpdateData( object data ) {
		SetData( data );
	}
	
	#endregion
}
