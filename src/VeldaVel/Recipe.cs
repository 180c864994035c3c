/*
 * Recipe record with up to five ingredient slots, where a null or empty slot counts as absent. The
 * three methods each read the slots under that rule.
 */
using RSG;
using Wellador;

namespace VeldaVel {
	public class Recipe {
		public string id;
		public string recipeName;
		public string descriptiveName;
		public string description;
		public string type;
		public string geography;
		public string ingredient1;
		public string ingredient2;
		public string ingredient3;
		public string ingredient4;
		public string ingredient5;

		/// <summary>
		/// True only when ingredientId equals a filled slot, so a null or empty argument never
		/// matches an empty slot.
		/// </summary>
		public bool ContainsIngredient (string ingredientId) {
			return ingredient1 != null && ingredient1 != string.Empty && ingredientId == ingredient1
				|| ingredient2 != null && ingredient2 != string.Empty && ingredientId == ingredient2
				|| ingredient3 != null && ingredient3 != string.Empty && ingredientId == ingredient3
				|| ingredient4 != null && ingredient4 != string.Empty && ingredientId == ingredient4
				|| ingredient5 != null && ingredient5 != string.Empty && ingredientId == ingredient5;
		}

		/// <summary>
		/// Counts filled slots wherever they sit; slots 1 and 3 filled gives 2.
		/// </summary>
		public int GetIngredientsCount () {
			int count = 0;

			if(ingredient1 != null && ingredient1 != string.Empty) {
				count++;
			}
			if(ingredient2 != null && ingredient2 != string.Empty) {
				count++;
			}
			if(ingredient3 != null && ingredient3 != string.Empty) {
				count++;
			}
			if(ingredient4 != null && ingredient4 != string.Empty) {
				count++;
			}
			if(ingredient5 != null && ingredient5 != string.Empty) {
				count++;
			}

			return count;
		}

		/// <summary>
		/// Takes a 1-based slot number and returns null for numbers outside 1 to 5 or for an empty
		/// slot. With only slots 1 and 3 filled, number 2 gives null even though the count is 2.
		/// </summary>
		public string GetIngredientIdByNumber (int number) {
			if(number == 1 && ingredient1 != null && ingredient1 != string.Empty) {
				return ingredient1;
			}
			if(number == 2 && ingredient2 != null && ingredient2 != string.Empty) {
				return ingredient2;
			}
			if(number == 3 && ingredient3 != null && ingredient3 != string.Empty) {
				return ingredient3;
			}
			if(number == 4 && ingredient4 != null && ingredient4 != string.Empty) {
				return ingredient4;
			}
			if(number == 5 && ingredient5 != null && ingredient5 != string.Empty) {
				return ingredient5;
			}

			return null;
		}
	}
}
