/*
 * Collects recipes for display and counts the researched ones as they are added; null recipes are
 * skipped, and the count reflects IsResearched at the time of adding.
 */
using System;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model.Items
{
    public class RecipeView
    {
        public List<Recipe> Recipes { get; private set; }
        public int TotalNumRecipies
        {
            get
            {
                return Recipes.Count;
            }
        }

        public int TotalAvailableRecipes { get; private set; } 

		public RecipeView()
		{
			Recipes = new List<Recipe>();
			TotalAvailableRecipes = 0;
		}

		public void AddRecipe(Recipe recipe)
		{
			if (recipe == null)
				return;
			
			Recipes.Add(recipe);
			if (recipe.IsResearched)
				TotalAvailableRecipes++;
		}

		public void Sort(Comparison<Recipe> comparer)
		{
			Recipes.Sort(comparer);
		}
    }
}
