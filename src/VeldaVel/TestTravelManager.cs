/*
 * An NUnit test that checks how TravelManager.GeneratePostcards ranks postcards and totals their
 * success chances. Each case builds postcard offers with chef, geography, type and recipe bonuses,
 * along with recipe records. It then checks the ids and chances of the results in order, from the
 * highest chance down. Both cases use the chef sylvie and an empty list of sent postcards.
 */
using NUnit.Framework;
using Wellador;
using UnityEngine;

namespace VeldaVel
{
  public class TestTravelManager : MonoBehaviour
  {
    [Test]
    public void TestGeneratePostcard()
    {
      string selectedChef = "sylvie";
      string[] selectedRecipes = new string[] { "raclette", "ensaymada", "saganaki" };
      Postcard[] newPostcards = new Postcard[3];

      Postcard tempPostcard = new Postcard();
      tempPostcard.id = "postcard_test_1";
      tempPostcard.chef = "astrid";
      tempPostcard.chefChance = 50;
      tempPostcard.recipeGeo = "";
      tempPostcard.recipeGeoChance = 0;
      tempPostcard.recipeType = "sandwich";
      tempPostcard.recipeTypeChance = 10;
      tempPostcard.recipe = "";
      tempPostcard.recipeChance = 0;
      // This offer's chef and type match none of the selected recipes. Only the first two results
      // are checked in this case.
      newPostcards[0] = tempPostcard;

      // The second card is expected at 15, which is 5 for the swiss raclette plus 10 for the bread
      // ensaymada.
      tempPostcard = new Postcard();
      tempPostcard.id = "postcard_test_2";
      tempPostcard.chef = "";
      tempPostcard.chefChance = 0;
      tempPostcard.recipeGeo = "swiss";
      tempPostcard.recipeGeoChance = 5;
      tempPostcard.recipeType = "bread";
      tempPostcard.recipeTypeChance = 10;
      tempPostcard.recipe = "";
      tempPostcard.recipeChance = 0;
      newPostcards[1] = tempPostcard;

      tempPostcard = new Postcard();
      tempPostcard.id = "postcard_test_3";
      tempPostcard.chef = "sylvie";
      tempPostcard.chefChance = 50;
      tempPostcard.recipeGeo = "";
      tempPostcard.recipeGeoChance = 0;
      tempPostcard.recipeType = "cheese";
      tempPostcard.recipeTypeChance = 10;
      tempPostcard.recipe = "ensaymada";
      tempPostcard.recipeChance = 5;
      // The expected 75 for this card is 50 for the matching chef, plus 10 for each of the two
      // cheese recipes, plus 5 for the selected ensaymada.
      newPostcards[2] = tempPostcard;

      Recipe[] recipes = new Recipe[3];
      Recipe tempRecipe = new Recipe();
      tempRecipe.id = "raclette";
      tempRecipe.type = "cheese";
      tempRecipe.geography = "swiss";
      recipes[0] = tempRecipe;

      tempRecipe = new Recipe();
      tempRecipe.id = "ensaymada";
      tempRecipe.type = "bread";
      tempRecipe.geography = "filipino";
      recipes[1] = tempRecipe;

      tempRecipe = new Recipe();
      tempRecipe.id = "saganaki";
      tempRecipe.type = "cheese";
      tempRecipe.geography = "greek";
      recipes[2] = tempRecipe;

      PlayerPostcard[] sentPostcards = new PlayerPostcard[] {};
      GeneratedPostcard[] generatedPostcards = TravelManager.GeneratePostcards(selectedChef, selectedRecipes, sentPostcards, newPostcards, recipes);
      // Results are expected in descending order of chance, 75 and then 15.
      Assert.That(generatedPostcards[0].postcard.id == "postcard_test_3");
      Assert.That(generatedPostcards[0].successChance == 75);
      Assert.That(generatedPostcards[1].postcard.id == "postcard_test_2");
      Assert.That(generatedPostcards[1].successChance == 15);

      selectedRecipes = new string[] { "taiyang_bing", "sarde_in_saor" };
      newPostcards = new Postcard[3];

      tempPostcard = new Postcard();
      tempPostcard.id = "france_paris";
      tempPostcard.chef = "astrid";
      tempPostcard.chefChance = 50;
      tempPostcard.recipeGeo = "france";
      tempPostcard.recipeGeoChance = 10;
      // A recipe type can list several values separated by commas. Here pastry matches
      // taiyang_bing, which gives the expected 10.
      tempPostcard.recipeType = "pastry, dessert";
      tempPostcard.recipeTypeChance = 10;
      tempPostcard.recipe = "";
      tempPostcard.recipeChance = 0;
      newPostcards[0] = tempPostcard;

      tempPostcard = new Postcard();
      tempPostcard.id = "belgium_bruges";
      tempPostcard.chef = "sylvie";
      tempPostcard.chefChance = 50;
      // belgion matches no recipe geography, so this card's expected 60 is 50 for sylvie plus 10
      // for the seafood sarde_in_saor.
      tempPostcard.recipeGeo = "belgion";
      tempPostcard.recipeGeoChance = 10;
      tempPostcard.recipeType = "seafood";
      tempPostcard.recipeTypeChance = 10;
      tempPostcard.recipe = "";
      tempPostcard.recipeChance = 0;
      newPostcards[1] = tempPostcard;

      tempPostcard = new Postcard();
      tempPostcard.id = "taiwan_taipei";
      tempPostcard.chef = "kiki";
      tempPostcard.chefChance = 50;
      // taiwanese matches the geography of taiyang_bing and pastry matches its type, so 10 plus 10
      // gives the expected 20.
      tempPostcard.recipeGeo = "taiwanese";
      tempPostcard.recipeGeoChance = 10;
      tempPostcard.recipeType = "dessert, pastry";
      tempPostcard.recipeTypeChance = 10;
      tempPostcard.recipe = "";
      tempPostcard.recipeChance = 0;
      newPostcards[2] = tempPostcard;

      recipes = new Recipe[2];
      tempRecipe = new Recipe();
      tempRecipe.id = "taiyang_bing";
      tempRecipe.type = "pastry";
      tempRecipe.geography = "taiwanese";
      recipes[0] = tempRecipe;

      tempRecipe = new Recipe();
      tempRecipe.id = "sarde_in_saor";
      tempRecipe.type = "seafood";
      tempRecipe.geography = "italian";
      recipes[1] = tempRecipe;

      generatedPostcards = TravelManager.GeneratePostcards(selectedChef, selectedRecipes, sentPostcards, newPostcards, recipes);

      Assert.That(generatedPostcards[0].postcard.id == "belgium_bruges");
      Assert.That(generatedPostcards[0].successChance == 60);
      Assert.That(generatedPostcards[1].postcard.id == "taiwan_taipei");
      Assert.That(generatedPostcards[1].successChance == 20);
      Assert.That(generatedPostcards[2].postcard.id == "france_paris");
      Assert.That(generatedPostcards[2].successChance == 10);
    }


  }
}
