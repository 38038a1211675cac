using Belvevik.Kotr.Model.Items;
using UnityEngine;

/// <summary>
/// Shows the chance (a percent) that crafting the recipe's item at the picked level succeeds,
/// with the picked crafting stone (none: stone level 0).
/// </summary>
public class CraftSuccessPanel : MonoBehaviour
{
	[SerializeField]
	private UILabel _chanceLabel;

	public void SetData(RecipeItem stone, Recipe recipe, int level)
	{
		int stoneLevel = (stone != null) ? stone.Item.Level : 0;
		_chanceLabel.text = recipe.GetSuccessChance(level, stoneLevel).ToString() + "%";
	}
}
