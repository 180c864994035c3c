/*
 * Finds recipes the player has not unlocked yet whose ingredients fit a selection or the player's
 * unlocked ingredients. Each query reads the Player component from Game and skips any recipe whose
 * id is already in unlockedRecipes. GetPossibleRecipes builds its candidates with
 * GetRecipesWithSomeIngredients and filters them by IngredientCountUnlockedByPlayer.
 * GetRecipesWithAllIngredients instead requires the selection to match a recipe's ingredient count
 * exactly.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VeldaVel
{
	public class InventionManager
	{
		public InventionManager()
		{
		}

		public static Recipe[] GetPossibleRecipes(Recipe[] recipeRecords, List<string> selectedIngredients, int maxPossibleCountLimit) {
			Player player = Game.GetComponent<Player>();

			// get possible recipes
			Recipe[] possibleRecipes = null;
			if(selectedIngredients.Count > 0) {
				possibleRecipes = GetRecipesWithSomeIngredients(recipeRecords, selectedIngredients);
			} else {
				// With no selection, both flags are false, so a recipe qualifies only when the
				// unlocked ingredients hit at least as many times as the recipe has ingredients.
				possibleRecipes = GetRecipesWithSomeIngredients(recipeRecords, player.unlockedIngredients, false, false);
			}

			List<Recipe> possibleRecipesList = new List<Recipe>();

			foreach(var r in possibleRecipes) {
				int matchIngrCount = IngredientCountUnlockedByPlayer(r);
				// With a selection, a recipe is kept only when all its ingredients are unlocked.
				// With none, one unlocked ingredient is enough; for example, a three-ingredient
				// recipe with two unlocked passes only when nothing is selected.
				if((selectedIngredients.Count <= 0 && matchIngrCount > 0) || matchIngrCount >= r.GetIngredientsCount()) {
					Wellador.Debug.LogWarning("Possibility: "+r.recipeName);
					possibleRecipesList.Add(r);
				}

				// any recipe count beyond the limit will definitely unlock
				if(matchIngrCount <= 0 && possibleRecipesList.Count >= maxPossibleCountLimit) {
					break;
				}
			}

			Wellador.Debug.LogWarning("============================");
			return possibleRecipesList.ToArray();
		}

		/// <summary>
		/// Counts how many selected IDs the recipe contains and decides by the flags. atLeastOne
		/// needs one hit, hitAllSelected needs every selected ID to be in the recipe, and otherwise
		/// the hits must reach the recipe's ingredient count. With the defaults, selecting two
		/// ingredients matches any remaining recipe that contains both, however many more it has.
		/// </summary>
		public static Recipe[] GetRecipesWithSomeIngredients(Recipe[] recipeRecords, List<string> selectedIngredients, bool atLeastOne = false, bool hitAllSelected = true, int countLimit = -1) {
			List<Recipe> recipes = new List<Recipe>();
			Player player = Game.GetComponent<Player>();

			foreach(Recipe recipe in recipeRecords) {
				if(player.unlockedRecipes.Contains(recipe.id)) {
					continue;
				}

				if(recipe.id == "gougeres") {
					Debug.Log("HERE");
				}
				if(recipe.id == "ensaymada") {
					Debug.Log("HERE");
				}

				int hitCount = 0;
				foreach(string id in selectedIngredients) {
					if(recipe.ContainsIngredient(id)) {
						hitCount++;

						// if we only needed at least 1 hit, just stop going through the selected ingredients
						if(atLeastOne) {
							// hitCount is 1 at this point, which is enough for the atLeastOne
							// clause below.
							break;
						}
					}
				}

				if(hitCount == recipe.GetIngredientsCount()) {
					Debug.Log("HERE");
				}

				// Succeed if (atLeastOne and (we made at least 1 hit)) or (hitAllSelected and (we have perfectly hit as many times as how many ingredients are selected)) or (not hitAllSelected and (we have hit at least as many times as how many ingredients are in in the recipe))
				if((atLeastOne && hitCount > 0) || (hitAllSelected && hitCount == selectedIngredients.Count) || (!hitAllSelected && hitCount >= recipe.GetIngredientsCount())) {
					recipes.Add(recipe);

					// A countLimit of zero or less, such as the default -1, means no limit.
					if(countLimit > 0 && recipes.Count >= countLimit) {
						break;
					}
				}
			}
			return recipes.ToArray();
		}

		/// <summary>
		/// Three selected ingredients match only three-ingredient recipes that contain all three.
		/// Unlike the other queries, this returns a List.
		/// </summary>
		public static List<Recipe> GetRecipesWithAllIngredients(Recipe[] recipeRecords, List<SelectedIngredient> selectedIngredients) {
			List<Recipe> recipes = new List<Recipe>();
			Player player = Game.GetComponent<Player>();

			foreach(Recipe recipe in recipeRecords) {
				if(player.unlockedRecipes.Contains(recipe.id)) {
					continue;
				}

				int ingredientsCount = recipe.GetIngredientsCount();
				if(ingredientsCount != selectedIngredients.Count) {
					continue;
				}

				int hitCount = 0;
				foreach(SelectedIngredient ingr in selectedIngredients) {
					if(recipe.ContainsIngredient(ingr.ingredient.id)) {
						hitCount++;
					}

				}

				if(hitCount == ingredientsCount) {
					recipes.Add(recipe);
				}
			}
			return recipes;
		}

		/// <summary>
		/// Counts the non-null ingredient slots among the five that appear in unlockedIngredients,
		/// giving a value from 0 to 5.
		/// </summary>
		public static int IngredientCountUnlockedByPlayer(Recipe recipe) {
			Player player = Game.GetComponent<Player>();
			int matchedIngredientsCount = 0;

			if(recipe.ingredient1 != null && player.unlockedIngredients.Contains(recipe.ingredient1)) {
				matchedIngredientsCount++;
			}
			if(recipe.ingredient2 != null && player.unlockedIngredients.Contains(recipe.ingredient2)) {
				matchedIngredientsCount++;
			}
			if(recipe.ingredient3 != null && player.unlockedIngredients.Contains(recipe.ingredient3)) {
				matchedIngredientsCount++;
			}
			if(recipe.ingredient4 != null && player.unlockedIngredients.Contains(recipe.ingredient4)) {
				matchedIngredientsCount++;
			}
			if(recipe.ingredient5 != null && player.unlockedIngredients.Contains(recipe.ingredient5)) {
				matchedIngredientsCount++;
			}

			return matchedIngredientsCount;
		}
	}
}
