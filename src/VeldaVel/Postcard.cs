/*
 * Postcard template record. Its chef, recipe, recipe type and geography fields, each with a chance
 * value, drive the scoring in TravelManager.GeneratePostcards.
 */
using Wellador;

namespace VeldaVel
{
	public class Postcard
	{
		public string id;
		public string postcardImage;
		public string region;
		public string country;
		
		public string name;
		public int fame;
		public string rare;
		public string chef;
		public int chefChance;
		public string recipeGeo;
		public int recipeGeoChance;
		public string recipeType;
		public int recipeTypeChance;
		public string recipe;
		public int recipeChance;
	}
}
