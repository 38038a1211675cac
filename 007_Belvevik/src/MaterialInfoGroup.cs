/*
 * Fills a material detail panel with the material's name, rarity and level, the owned count and a
 * sprite. It also moves an arrow under the slot of the chosen material.
 */
using UnityEngine;

using Belvevik.Kotr.Model.Items;

using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.Utility;



public class MaterialInfoGroup : MonoBehaviour {

	#region CONSTANTS

	private const float ARROW_START_POS = 79f;
	private const float ARROW_START_POS_RESEARCH = 119f;
	private const float ARROW_INDEX_SPACING = 72f;

	#endregion
	#region SERIALIZABLE FIELDS

	[SerializeField]
	private UILabel _titleLabel;

	[SerializeField]
	private UILabel _rarityLabel;

	[SerializeField]
	private UILabel _ownedLabel;

	[SerializeField]
	private GameObject _arrow;

	[SerializeField]
	private CraftSpriteController _craftSpriteController;

	#endregion

	#region PUBLIC METHODS

	public void SetData( ItemInfo materialData, int totalHave, int index, bool researched ) {

    // A null materialData leaves every label, the sprite and the arrow as they were.
    if ( materialData != null ) {
      _titleLabel.text = L10NUtils.Localize( string.Format( "crafting_mat_name_{0:D4}", materialData.ItemId ) );
	  _rarityLabel.text = string.Format( "{0} - {1}", L10NUtils.Localize( string.Format( "crafting_mat_rarity_{0:D4}", materialData.Rarity ) ), string.Format( L10NUtils.Localize( "level_difficulty_qty" ), materialData.Level ) );

      // An owned count of zero turns the text red, and any other value, negatives included, uses
      // light brown.
      if ( totalHave == 0 ) {
        _ownedLabel.color = Utilities.KOTR_Red_Color;
      } else {
        _ownedLabel.color = Utilities.KOTR_Parchement_Light_Brown;
      }
 
	  _ownedLabel.text = string.Format( L10NUtils.Localize( "crafting_material_owned_count" ), totalHave );

      _craftSpriteController.GrayScale = false;
      _craftSpriteController.SetupItem( materialData );

      Vector3 pos = _arrow.transform.localPosition;
      // Researched rows start at 79 and the others at 119, stepping 72 per index, so index 2 gives
      // 223 when researched and 263 when not.
      pos.x = (researched ? ARROW_START_POS : ARROW_START_POS_RESEARCH) + (index * ARROW_INDEX_SPACING);
      _arrow.transform.localPosition = pos;
    }
  }
	
	#endregion
}
