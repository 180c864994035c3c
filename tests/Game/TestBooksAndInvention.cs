using System;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace VeldaVel.Tests
{
    /// <summary>
    /// The ingredient and recipe books, their search and category filters, the invention and the
    /// base's hints, run from the base as the player opens them.
    /// </summary>
    public class TestBooksAndInvention
    {
        const string ING = "IngredientsScene/inventoryContainer/InventionIngredientIcon";
        const string INV = "InventionScene/inventoryContainer/InventionIngredientIcon";

        static T One<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectsOfType<T>()[0];
        }

        static Player StartWith(params string[] ingredients)
        {
            GameRunner.StartToBase(GameRunner.NewSaveFolder());
            Player player = Game.GetComponent<Player>();
            player.unlockedIngredients.AddRange(ingredients);
            return player;
        }

        static void Open(string method)
        {
            GameRunner.Tap("BaseScene", method);
            GameRunner.RunSeconds(1);
        }

        static string[] Shown(InventoryContainer container)
        {
            return container.inventoryIconDataArray.Select(d => d.name).ToArray();
        }

        static void Search(SearchFilterField field, string text)
        {
            field.GetComponent<TMPro.TMP_InputField>().TypeAndSubmit(text);
            field.OnSearchInputSubmitted();
        }

        static void Click(string path)
        {
            GameRunner.Find(path).components.OfType<Button>().First().onClick.Invoke();
            GameRunner.RunSeconds(1);
        }

        /// <summary>
        /// What the scene file holds and the blank placeholders do not: the containers that the
        /// scene toggles as the parent of a field.
        /// </summary>
        static UnityEngine.Events.UnityAction<Scene, LoadSceneMode> WrapParents(string sceneName, params string[] fields)
        {
            UnityEngine.Events.UnityAction<Scene, LoadSceneMode> hook = (scene, mode) => {
                if (scene.name != sceneName) {
                    return;
                }
                GameObject root = GameRunner.Find(sceneName);
                foreach (string field in fields) {
                    var container = new GameObject(field + "Container");
                    container.transform.SetParent(root.transform);
                    root.transform.Find(field).SetParent(container.transform);
                }
            };
            SceneManager.sceneLoaded += hook;
            return hook;
        }

        [Test]
        public void IngredientsBookShowsUnlockedCountIconsAndDetails()
        {
            Player player = StartWith();
            Open("OpenIngredientsScene");
            Assert.That(GameRunner.Find("IngredientsScene/nameLabel"), Is.Null);
            Assert.That(GameRunner.Find(ING + "1"), Is.Null);
            Wellador.SceneManager.UnloadScene("IngredientsScene");

            player.unlockedIngredients.AddRange(new[] { "cheese", "potato", "onion" });
            Open("OpenIngredientsScene");
            Assert.That(GameRunner.Text("IngredientsScene/sceneTitle"), Is.EqualTo("Ingredients <color=#0E7EECFF>(3/15)"));
            Assert.That(GameRunner.Find(ING + "3"), Is.Not.Null);
            Assert.That(GameRunner.Find(ING + "4"), Is.Null);

            GameRunner.Tap(ING + "2", "OnClicked");
            Assert.That(GameRunner.Text("IngredientsScene/nameLabel"), Is.EqualTo("Potato"));
            Assert.That(GameRunner.Text("IngredientsScene/descriptionLabel"), Does.StartWith("A hearty tuber"));
            Assert.That(One<IngredientsScene>().iconImage.sprite.name, Is.EqualTo("potato"));
        }

        [Test]
        public void RecipesBookShowsDetailsIngredientPicturesAndSearch()
        {
            Player player = StartWith();
            player.unlockedRecipes.AddRange(new[] { "raclette", "ensaymada" });
            var hook = WrapParents("RecipesScene", "ingredient4", "ingredient5", "packButton");
            try {
                Open("OpenRecipesScene");
            } finally {
                SceneManager.sceneLoaded -= hook;
            }
            RecipesScene book = One<RecipesScene>();
            Assert.That(GameRunner.Text("RecipesScene/sceneTitle"), Is.EqualTo("Recipes <color=#0E7EECFF>(2/8)"));
            Assert.That(GameRunner.Text("RecipesScene/detailsLabel"), Is.EqualTo("<color=#832389FF>Melted Swiss Cheese with Potatoes\n<color=#0E7EECFF>Swiss l Cheese"));
            Assert.That(GameRunner.Find("RecipesScene/ingredient4Container"), Is.Null);
            Assert.That(GameRunner.Find("RecipesScene/packButtonContainer"), Is.Null);

            GameRunner.Tap("RecipesScene/inventoryContainer/InventionIngredientIcon2", "OnClicked");
            Assert.That(GameRunner.Text("RecipesScene/nameLabel"), Is.EqualTo("Ensaymada"));
            Assert.That(book.iconImage.sprite.name, Is.EqualTo("ensaymada"));
            Assert.That(book.ingredient5.sprite.name, Is.EqualTo("cheese"));
            Assert.That(GameRunner.Find("RecipesScene/ingredient5Container"), Is.Not.Null);

            Search(book.searchFilterField, "filipino");
            Assert.That(Shown(book.inventoryContainer), Is.EqualTo(new[] { "ensaymada" }));
        }

        [Test]
        public void BookSearchAndCategoryFilterShowTheMatchingIcons()
        {
            StartWith("cheese", "potato", "onion", "flour", "butter");
            Open("OpenIngredientsScene");
            IngredientsScene book = One<IngredientsScene>();

            Search(book.searchFilterField, "dairy");
            Assert.That(Shown(book.inventoryContainer), Is.EqualTo(new[] { "cheese", "butter" }));
            Assert.That(GameRunner.Find(ING + "3"), Is.Null);
            Search(book.searchFilterField, "");
            Assert.That(Shown(book.inventoryContainer), Has.Length.EqualTo(5));
            Assert.That(GameRunner.Find(ING + "5"), Is.Not.Null);

            book.categoryFilter.OnTriggered();
            Click("IngredientsScene/categoryFilter/FilterButton-Vegetable");
            Assert.That(Shown(book.inventoryContainer), Is.EqualTo(new[] { "potato", "onion" }));
            Assert.That(book.categoryFilter.gameObject.activeSelf, Is.False);
        }

        [Test]
        public void InventionAfterALevelUpUnlocksARecipeWithFameQuestAndSave()
        {
            string saves = GameRunner.NewSaveFolder();
            GameRunner.StartToBase(saves);
            Player player = Game.GetComponent<Player>();
            player.ongoingQuests.Add(new OngoingQuest(new Quest { id = "invent_any", questType = "invent_general" }));
            Open("OpenInventionScene");
            player.IncreaseFame(200);
            GameRunner.RunSeconds(1);
            Assert.That(GameRunner.Topmost(), Is.EqualTo("RewardsScene"));
            GameRunner.Tap("RewardsScene", "OnCloseButtonClicked");
            GameRunner.RunSeconds(1);

            InventionScene invention = One<InventionScene>();
            foreach (int icon in new[] { 1, 2, 4 }) {
                GameRunner.Tap(INV + icon, "OnClicked");
            }
            Assert.That(invention.selectedIngredient3.gameObject.activeSelf, Is.True);
            Assert.That(GameRunner.Text("InventionScene/possibleCountLabel"), Is.EqualTo("0"));
            GameRunner.Tap("InventionScene/selectedIngredient3", "OnClick");
            Assert.That(GameRunner.Text("InventionScene/possibleCountLabel"), Is.EqualTo("1"));
            GameRunner.Tap(INV + "3", "OnClicked");

            invention.OnInventButtonClicked();
            GameRunner.RunSeconds(1);
            Assert.That(GameRunner.Topmost(), Is.EqualTo("NotificationScene"));
            Assert.That(GameRunner.Text("NotificationScene/mainLabel"), Does.StartWith("<size=24>Raclette"));
            Assert.That(player.currentFameCount, Is.EqualTo(250));
            Assert.That(player.ongoingQuests[0].progress, Is.EqualTo(1));
            Assert.That(invention.selectedIngredient1.gameObject.activeSelf, Is.False);

            GameRunner.StartToBase(saves);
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
            GameRunner.RunSeconds(0.6f);
            invention.OnInventButtonClicked();
            GameRunner.RunSeconds(0.6f);
            Assert.That(invention.xMark.gameObject.activeSelf, Is.True);
            GameRunner.RunSeconds(0.6f);
            Assert.That(invention.xMark.gameObject.activeSelf, Is.False);

            // An ingredient hidden by a search is deselected from its slot.
            GameRunner.Tap(INV + "1", "OnClicked");
            Search(invention.searchFilterField, "vegetable");
            GameRunner.Tap("InventionScene/selectedIngredient1", "OnClick");
            Search(invention.searchFilterField, "");
            Assert.That(invention.inventoryContainer.inventoryIconDataArray[0].isSelected, Is.False);

            // A second level-up refetches the ingredients without doubling the category buttons.
            player.IncreaseFame(400);
            GameRunner.RunSeconds(1);
            GameRunner.Tap("RewardsScene", "OnCloseButtonClicked");
            GameRunner.RunSeconds(1);
            Assert.That(GameRunner.Find(INV + "9"), Is.Not.Null);
            int dairyButtons = invention.categoryFilter.transform.Cast<Transform>().Count(t => t.name == "FilterButton-Dairy");
            Assert.That(dairyButtons, Is.EqualTo(1));
        }

        [Test]
        public void HintBubbleOffersTheHintForAGemAndOpensTheInvention()
        {
            Player player = StartWith("cheese", "potato", "onion", "flour", "lemon");
            player.unlockedChefs.Add("sylvie");
            Player.Save(player);
            GameRunner.StartToBase(Application.persistentDataPath);
            Wellador.SceneManager.UnloadScene("TutorialScene");
            player = Game.GetComponent<Player>();
            BaseScene baseScene = One<BaseScene>();
            // A free spot, then the chef's: the bubble follows the chef.
            baseScene.characterPositions.Add(new GameObject("freeSpot").AddComponent<CharacterPosition>());
            var position = new GameObject("chefSpot").AddComponent<CharacterPosition>();
            position.AssignChef("sylvie", null, baseScene, false);
            baseScene.characterPositions.Add(position);
            BaseHintManager hints = baseScene.GetComponent<BaseHintManager>();
            GameRunner.RunSeconds(1);
            Assert.That(hints.thoughtBubble.gameObject.activeSelf, Is.False);
            GameRunner.RunUntil(() => hints.thoughtBubble.gameObject.activeSelf, 5f);

            var hook = WrapParents("NotificationScene", "iconImage");
            try {
                hints.OnThoughtBubbleClicked();
                GameRunner.RunSeconds(1);
                Assert.That(GameRunner.Text("NotificationScene/titleLabel"), Is.EqualTo("REVEAL HINT?"));
                Click("NotificationScene/button1");
                Assert.That(GameRunner.Text("NotificationScene/titleLabel"), Is.EqualTo("Not enough gems"));
                Click("NotificationScene/button2");

                player.currentGemCount = 1;
                hints.OnThoughtBubbleClicked();
                GameRunner.RunSeconds(1);
                Click("NotificationScene/button1");
            } finally {
                SceneManager.sceneLoaded -= hook;
            }
            Assert.That(player.currentGemCount, Is.EqualTo(0));
            Assert.That(One<InventionScene>().selectedIngredient3.gameObject.activeSelf, Is.True);
        }

        [Test]
        public void HintIngredientsComeFromAllFiveSlots()
        {
            GameRunner.StartToBase(GameRunner.NewSaveFolder());
            Recipe ensaymada = null;
            Game.instance.recipeJsonRecords.GetRecordById("ensaymada").MatchSome(r => ensaymada = r);
            Type hintType = typeof(BaseHintManager).Assembly.GetType("VeldaVel.InventionHint");
            var seen = new HashSet<string>();
            for (int i = 0; i < 40; i++) {
                object hint = Activator.CreateInstance(hintType, ensaymada);
                var ids = new[] { "ingredient1Id", "ingredient2Id", "ingredient3Id" }.Select(f => (string)hintType.GetField(f).GetValue(hint)).ToArray();
                Assert.That(ids, Is.Unique.And.No.Null);
                seen.UnionWith(ids);
            }
            Assert.That(seen, Is.EquivalentTo(new[] { "flour", "butter", "sugar", "egg", "cheese" }));
        }
    }
}
