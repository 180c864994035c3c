/*
 * Calls InventionManager's static recipe queries on the game's full recipe records and checks the
 * ids each returns, then drives the search field directly with hand-built icon data to check how
 * terms match. A started game supplies the records and the Player whose unlocked lists are passed
 * in. Helpers turn recipes into ids and strings into lists or selected ingredients.
 */
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using IM = VeldaVel.InventionManager;

namespace VeldaVel.Tests
{
    /// <summary>InventionManager's recipe rules and the search field's fuzzy matching.</summary>
    public class TestInventionRules
    {
        static string[] Ids(IEnumerable<Recipe> recipes)
        {
            return recipes.Select(r => r.id).ToArray();
        }

        static List<string> L(params string[] ids)
        {
            return ids.ToList();
        }

        static List<SelectedIngredient> Picked(params string[] ids)
        {
            // Each SelectedIngredient wraps an Ingredient with only its id set and null as its
            // second argument.
            return ids.Select(id => new SelectedIngredient(new Ingredient { id = id }, null)).ToList();
        }

        [Test]
        public void RecipesAreMatchedOnSelectedAndUnlockedIngredientsSkippingInventedOnes()
        {
            GameRunner.StartToBase(GameRunner.NewSaveFolder());
            Player player = Game.GetComponent<Player>();
            player.unlockedIngredients.AddRange(new[] { "cheese", "potato", "onion", "flour", "butter", "lemon" });
            player.unlockedRecipes.Add("saganaki");
            Recipe[] all = null;
            Game.instance.recipeJsonRecords.GetAllRecords().MatchSome(r => all = r.ToArray());

            // The expected ids pin each flag combination: ensaymada alone, two named recipes, a
            // result capped at two, and raclette alone against the unlocked list.
            Assert.That(Ids(IM.GetRecipesWithSomeIngredients(all, L("cheese", "flour"))), Is.EqualTo(L("ensaymada")));
            Assert.That(Ids(IM.GetRecipesWithSomeIngredients(all, L("sardine", "ham"), true)), Is.EqualTo(L("sarde_in_saor", "croque_monsieur")));
            Assert.That(IM.GetRecipesWithSomeIngredients(all, L("cheese"), true, true, 2), Has.Length.EqualTo(2));
            Assert.That(Ids(IM.GetRecipesWithSomeIngredients(all, player.unlockedIngredients, false, false)), Is.EqualTo(L("raclette")));

            // An empty list and cheese both give raclette with 100 as the third argument.
            Assert.That(Ids(IM.GetPossibleRecipes(all, L(), 100)), Is.EqualTo(L("raclette")));
            Assert.That(Ids(IM.GetPossibleRecipes(all, L("cheese"), 100)), Is.EqualTo(L("raclette")));

            // Order does not matter, but the picks must make a whole recipe: onion, cheese and
            // potato give raclette, while cheese and potato alone give nothing.
            Assert.That(Ids(IM.GetRecipesWithAllIngredients(all, Picked("onion", "cheese", "potato"))), Is.EqualTo(L("raclette")));
            Assert.That(IM.GetRecipesWithAllIngredients(all, Picked("cheese", "flour", "lemon")), Is.Empty);
            Assert.That(IM.GetRecipesWithAllIngredients(all, Picked("cheese", "potato")), Is.Empty);
        }

        [Test]
        public void SearchMatchesWholeBigramsUnlessLoweredAndIgnoresACanceledInput()
        {
            GameRunner.StartToBase(GameRunner.NewSaveFolder());
            Game.GetComponent<Player>().unlockedIngredients.Add("cheese");
            GameRunner.Tap("BaseScene", "OpenIngredientsScene");
            GameRunner.RunSeconds(1);
            SearchFilterField field = UnityEngine.Object.FindObjectsOfType<IngredientsScene>()[0].searchFilterField;
            var input = field.GetComponent<TMPro.TMP_InputField>();
            // The first icon carries Dairy and dairy as terms, the second only grain.
            var dairy = new InventoryIconData("a", "A", null, new[] { "Dairy", "dairy" }, false);
            InventoryIconData[] found = null;
            field.Setup(new[] { dairy, new InventoryIconData("b", "B", null, new[] { "grain" }, false) }, r => found = r);

            // A trailing zero-width space still matches dairy; dair alone does not, but
            // ManualSearch on DAIR with 0.8 finds it.
            input.TypeAndSubmit("dairy\u200B");
            field.OnSearchInputSubmitted();
            Assert.That(found, Is.EqualTo(new[] { dairy }));
            input.TypeAndSubmit("dair");
            field.OnSearchInputSubmitted();
            Assert.That(found, Is.Empty);
            field.ManualSearch("DAIR", 0.8f);
            Assert.That(found, Is.EqualTo(new[] { dairy }));
            // Empty input reports null rather than an empty array.
            input.TypeAndSubmit("");
            field.OnSearchInputSubmitted();
            Assert.That(found, Is.Null);

            input.TypeAndSubmit("grain");
            // A canceled input is ignored, so found keeps its earlier null.
            input.wasCanceled = true;
            field.OnSearchInputSubmitted();
            Assert.That(found, Is.Null);
        }
    }
}
