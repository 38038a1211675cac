using Belvevik.Kotr.Model.Items;

/// <summary>
/// The crafting stone slot of a recipe row: a BookMaterialWidget in its crafting stone look. With
/// no stone chosen it invites the player to choose one; a chosen stone is shown with the number
/// owned, greyed out while the recipe cannot be crafted.
/// </summary>
public class CraftStoneWidget : BookMaterialWidget
{
	public void SetData(RecipeItem stone, bool canCraft)
	{
		IsCraftingStone = true;
		if (stone == null)
		{
			SetData(null, 0);
		}
		else
		{
			SetData(stone.Item, stone.NumAvailable, canCraft);
		}
	}
}
