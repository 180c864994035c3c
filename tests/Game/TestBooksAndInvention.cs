/*
 * Drives the running game through GameRunner to check the ingredient and recipe books, their
 * search and category filters, the invention screen and the base's hint bubble. Each test starts a
 * base from a new save folder, seeds the Player component's unlocked lists, then opens a scene by
 * tapping a BaseScene method and running one second so the scene can load. Helpers fetch the
 * single live instance of a component, read the names a container currently shows, and type and
 * submit a search. Assertions read labels, sprite names and active flags straight off the loaded
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.UI;
using static VeldaVel.Tests.GameRunner;

namespace VeldaVel.Tests
{
    /// <summary>The books, their filters, the invention and the hints, opened from the base.</summary>
    public class TestBooksAndInvention
    {
        /// <summary>
        /// Icon paths take a number appended to them, so ING + "3" is the third icon shown; when
        /// fewer icons exist, Find returns null for that path.
        /// </summary>
        const string ING = "IngredientsScene/inventoryContainer/InventionIngredientIcon";
        const string INV = "InventionScene/inventoryContainer/InventionIngredientIcon";

        /// <summary>
        /// Indexes the first found object, so it throws on an empty result; call it only after the
        /// scene holding T has loaded.
        /// </summary>
        static T One<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectsOfType<T>()[0];
        }

        /// <summary>
        /// Ingredients are added to the in-memory Player after the base is reached, so scenes
        /// opened afterwards see them.
        /// </summary>
        static Player StartWith(params string[] ingredients)
        {
            StartToBase(NewSaveFolder());
            Player player = Game.GetComponent<Player>();
            player.unlockedIngredients.AddRange(ingredients);
            return player;
        }

        static void Open(string method)
        {
            // The one-second run lets the opened scene finish loading before the test looks for
            // its objects.
            Tap("BaseScene", method);
            RunSeconds(1);
        }

        static string[] Shown(InventoryContainer container)
        {
            // Names come back in the container's order, so array equality also checks the order of
            // the icons.
            return container.inventoryIconDataArray.Select(d => d.name).ToArray();
        }

        static void Search(SearchFilterField field, string text)
        {
            // Typing alone does not filter; the submit handler is called directly to run the
            // search.
            field.GetComponent<TMPro.TMP_InputField>().TypeAndSubmit(text);
            field.OnSearchInputSubmitted();
        }

        static void Click(string path)
        {
            // Invokes the first Button's listeners rather than tapping, then waits for any scene
            // the click opens or closes.
            Find(path).components.OfType<Button>().First().onClick.Invoke();
            RunSeconds(1);
        }

        [Test]
        public void IngredientsBookShowsUnlockedCountIconsAndDetails()
        {
            // With nothing unlocked, the book opens with neither a details label nor any icon.
            Player player = StartWith();
            Open("OpenIngredientsScene");
            Assert.That(Find("IngredientsScene/nameLabel"), Is.Null);
            Assert.That(Find(ING + "1"), Is.Null);
            // Unloading lets the next Open load a new scene that reads the newly unlocked list.
            Wellador.SceneManager.UnloadScene("IngredientsScene");

            player.unlockedIngredients.AddRange(new[] { "cheese", "potato", "onion" });
            Open("OpenIngredientsScene");
            // The title counts unlocked against all ingredients: 3 of 15 here.
            Assert.That(Text("IngredientsScene/sceneTitle"), Is.EqualTo("Ingredients <color=#0E7EECFF>(3/15)"));
            // Three unlocked ingredients give icons 1 to 3 and no fourth.
            Assert.That(Find(ING + "3"), Is.Not.Null);
            Assert.That(Find(ING + "4"), Is.Null);

            // Icon 2 shows potato, the second one added.
            Tap(ING + "2", "OnClicked");
            Assert.That(Text("IngredientsScene/nameLabel"), Is.EqualTo("Potato"));
            Assert.That(Text("IngredientsScene/descriptionLabel"), Does.StartWith("A hearty tuber"));
            Assert.That(One<IngredientsScene>().iconImage.sprite.name, Is.EqualTo("potato"));

            Wellador.SceneManager.UnloadScene("IngredientsScene");
            // With the bundle unloaded, the next opening cannot load its sprite, and the overlay
            // must not stay up.
            Game.GetComponent<Wellador.AssetBundleManager>().UnloadAssetBundle("ingredients_bundle", true);
            Open("OpenIngredientsScene");
            Assert.That(Game.instance.loadingOverlay.gameObject.activeSelf, Is.False, "a failed sprite fetch hides the overlay");
        }

        [Test]
        public void RecipesBookShowsDetailsIngredientPicturesAndSearch()
        {
            Player player = StartWith();
            player.unlockedRecipes.AddRange(new[] { "raclette", "ensaymada" });
            Open("OpenRecipesScene");
            RecipesScene book = One<RecipesScene>();
            // Two unlocked of 8 recipes give 2/8, and the details label already shows the first
            // recipe before any tap.
            Assert.That(Text("RecipesScene/sceneTitle"), Is.EqualTo("Recipes <color=#0E7EECFF>(2/8)"));
            Assert.That(Text("RecipesScene/detailsLabel"), Is.EqualTo("<color=#832389FF>Melted Swiss Cheese with Potatoes\n<color=#0E7EECFF>Swiss l Cheese"));
            // The first recipe shown has no fourth ingredient frame, while ensaymada shows a fifth
            // once selected.
            Assert.That(Find("RecipesScene/ingredient4Frame"), Is.Null);

            Tap("RecipesScene/inventoryContainer/InventionIngredientIcon2", "OnClicked");
            Assert.That(Text("RecipesScene/nameLabel"), Is.EqualTo("Ensaymada"));
            Assert.That(book.iconImage.sprite.name, Is.EqualTo("ensaymada"));
            Assert.That(book.ingredient5.sprite.name, Is.EqualTo("cheese"));
            Assert.That(Find("RecipesScene/ingredient5Frame"), Is.Not.Null);

            // The term is in neither recipe's name, yet it keeps ensaymada alone, so matching
            // covers more than names.
            Search(book.searchFilterField, "filipino");
            Assert.That(Shown(book.inventoryContainer), Is.EqualTo(new[] { "ensaymada" }));
        }

        [Test]
        public void BookSearchAndCategoryFilterShowTheMatchingIcons()
        {
            StartWith("cheese", "potato", "onion", "flour", "butter");
            Open("OpenIngredientsScene");
            IngredientsScene book = One<IngredientsScene>();

            // Capitalised and lower-case input both give the two dairy items, in unlock order.
            Search(book.searchFilterField, "Dairy");
            Assert.That(Shown(book.inventoryContainer), Is.EqualTo(new[] { "cheese", "butter" }), "typed capitals");
            Search(book.searchFilterField, "dairy");
            Assert.That(Shown(book.inventoryContainer), Is.EqualTo(new[] { "cheese", "butter" }));
            // With two icons shown, icon 3 no longer exists.
            Assert.That(Find(ING + "3"), Is.Null);
            // Empty input restores all five icons.
            Search(book.searchFilterField, "");
            Assert.That(Shown(book.inventoryContainer), Has.Length.EqualTo(5));

            // Opening the filter builds its buttons; picking Vegetable filters the list and closes
            // the panel.
            book.categoryFilter.OnTriggered();
            Click("IngredientsScene/categoryFilter/FilterButton-Vegetable");
            Assert.That(Shown(book.inventoryContainer), Is.EqualTo(new[] { "potato", "onion" }));
            Assert.That(book.categoryFilter.gameObject.activeSelf, Is.False);
        }

        [Test]
        public void InventionAfterALevelUpUnlocksARecipeWithFameQuestAndSave()
        {
            // The folder is kept so the final StartToBase reloads the same save.
            string saves = NewSaveFolder();
            StartToBase(saves);
            Player player = Game.GetComponent<Player>();
            // An invent_general quest is expected to gain one step from this invention.
            player.ongoingQuests.Add(new OngoingQuest(new Quest { id = "invent_any", questType = "invent_general" }));
            Open("OpenInventionScene");
            // 200 fame triggers a level-up whose rewards scene opens on top; closing it returns to
            // the invention.
            player.IncreaseFame(200);
            RunSeconds(1);
            Assert.That(Topmost(), Is.EqualTo("RewardsScene"));
            Tap("RewardsScene", "OnCloseButtonClicked");
            RunSeconds(1);

            InventionScene invention = One<InventionScene>();
            // Picking icons 1, 2 and 4 fills slot 3, and that trio makes no recipe, so the
            // possible count reads 0.
            foreach (int icon in new[] { 1, 2, 4 }) {
                Tap(INV + icon, "OnClicked");
            }
            Assert.That(invention.selectedIngredient3.gameObject.activeSelf, Is.True);
            Assert.That(Text("InventionScene/possibleCountLabel"), Is.EqualTo("0"));
            // Clearing slot 3 raises the possible count from 0 to 1, and icon 3 then takes the
            // freed slot.
            Tap("InventionScene/selectedIngredient3", "OnClick");
            Assert.That(Text("InventionScene/possibleCountLabel"), Is.EqualTo("1"));
            Tap(INV + "3", "OnClicked");

            // The completed trio invents raclette: fame goes from 200 to 250, the quest reaches 1
            // and the slots are emptied.
            invention.OnInventButtonClicked();
            RunSeconds(1);
            Assert.That(Topmost(), Is.EqualTo("NotificationScene"));
            Assert.That(Text("NotificationScene/mainLabel"), Does.StartWith("<size=24>Raclette"));
            Assert.That(player.currentFameCount, Is.EqualTo(250));
            Assert.That(player.ongoingQuests[0].progress, Is.EqualTo(1));
            Assert.That(invention.selectedIngredient1.gameObject.activeSelf, Is.False);

            // Restarting from the same folder shows the recipe was written to the save.
            StartToBase(saves);
            Assert.That(Game.GetComponent<Player>().unlockedRecipes, Is.EqualTo(new[] { "raclette" }));
        }

        [Test]
        public void InventionXMarkHiddenDeselectAndSecondLevelUp()
        {
            Player player = StartWith();
            player.currentFameCount = 200;
            player.unlockedIngredients.AddRange(new[] { "cheese", "potato", "onion", "flour", "butter" });
            Open("OpenInventionScene");
            InventionScene invention = One<InventionScene>();

            // The X stays up one second after the last failed click.
            invention.OnInventButtonClicked();
            RunSeconds(0.6f);
            // The second failed click comes at 0.6 s; at 1.2 s it is only 0.6 s old, so the X
            // shows, and by 1.8 s it has gone.
            invention.OnInventButtonClicked();
            RunSeconds(0.6f);
            Assert.That(invention.xMark.gameObject.activeSelf, Is.True);
            RunSeconds(0.6f);
            Assert.That(invention.xMark.gameObject.activeSelf, Is.False);

            // An ingredient hidden by a search is deselected from its slot.
            Tap(INV + "1", "OnClicked");
            // Icon 1 is picked, then the search hides it before slot 1 is cleared; after the
            // search is emptied, the first icon's data must read unselected.
            Search(invention.searchFilterField, "vegetable");
            Tap("InventionScene/selectedIngredient1", "OnClick");
            Search(invention.searchFilterField, "");
            Assert.That(invention.inventoryContainer.inventoryIconDataArray[0].isSelected, Is.False);

            // A second level-up refetches the ingredients without doubling the category buttons.
            player.IncreaseFame(400);
            RunSeconds(1);
            Tap("RewardsScene", "OnCloseButtonClicked");
            RunSeconds(1);
            Assert.That(Find(INV + "9"), Is.Not.Null);
            // Counting Dairy buttons among the filter's children checks the refetch did not add a
            // second set.
            Assert.That(invention.categoryFilter.transform.Cast<Transform>().Count(t => t.name == "FilterButton-Dairy"), Is.EqualTo(1));
        }

        [Test]
        public void HintBubbleOffersTheHintForAGemAndOpensTheInventionWithItsIngredients()
        {
            Player player = StartWith("cheese", "potato", "onion", "flour", "lemon");
            player.unlockedChefs.Add("sylvie");
            // Saving and restarting from the persistent data path makes the chef part of the
            // loaded Player, which is then read again from the restarted game.
            Player.Save(player);
            StartToBase(Application.persistentDataPath);
            RunSeconds(1);
            Wellador.SceneManager.UnloadScene("TutorialScene");
            player = Game.GetComponent<Player>();
            BaseScene baseScene = One<BaseScene>();
            // A free spot, then the chef's: the bubble follows the chef.
            baseScene.characterPositions.Add(new GameObject("freeSpot").AddComponent<CharacterPosition>());
            var position = new GameObject("chefSpot").AddComponent<CharacterPosition>();
            position.AssignChef("sylvie", null, baseScene, false);
            baseScene.characterPositions.Add(position);
            BaseHintManager hints = baseScene.GetComponent<BaseHintManager>();
            // The bubble is still hidden after one second and must appear within five.
            RunSeconds(1);
            Assert.That(hints.thoughtBubble.gameObject.activeSelf, Is.False);
            RunUntil(() => hints.thoughtBubble.gameObject.activeSelf, 5f);

            hints.OnThoughtBubbleClicked();
            RunSeconds(1);
            Assert.That(Text("NotificationScene/titleLabel"), Is.EqualTo("REVEAL HINT?"));
            // With no gems, accepting leads to a not-enough-gems notice, which button2 dismisses.
            Click("NotificationScene/button1");
            Assert.That(Text("NotificationScene/titleLabel"), Is.EqualTo("Not enough gems"));
            Click("NotificationScene/button2");

            // With one gem, accepting spends it and opens the invention with the hint's
            // ingredients filling the slots up to the third.
            player.currentGemCount = 1;
            hints.OnThoughtBubbleClicked();
            RunSeconds(1);
            Click("NotificationScene/button1");
            Assert.That(player.currentGemCount, Is.EqualTo(0));
            Assert.That(One<InventionScene>().selectedIngredient3.gameObject.activeSelf, Is.True);

            // A hint's three ingredients are drawn from all five slots of a recipe.
            Recipe ensaymada = null;
            Game.instance.recipeJsonRecords.GetRecordById("ensaymada").MatchSome(r => ensaymada = r);
            // InventionHint is reached by reflection in BaseHintManager's assembly, built from the
            // recipe and read through its ingredient1Id to ingredient3Id fields.
            Type hintType = typeof(BaseHintManager).Assembly.GetType("VeldaVel.InventionHint");
            var seen = new HashSet<string>();
            // Forty draws of three unique, non-null ids must between them cover all five ensaymada
            // ingredients.
            for (int i = 0; i < 40; i++) {
                object hint = Activator.CreateInstance(hintType, ensaymada);
                var ids = new[] { 1, 2, 3 }.Select(n => (string)hintType.GetField("ingredient" + n + "Id").GetValue(hint)).ToArray();
                Assert.That(ids, Is.Unique.And.No.Null);
                seen.UnionWith(ids);
            }
            Assert.That(seen, Is.EquivalentTo(new[] { "flour", "butter", "sugar", "egg", "cheese" }));
        }
    }
}
