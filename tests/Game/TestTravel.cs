/*
 * Drives travel end to end through the game's own scenes. Each test starts a game in a new save
 * folder with tutorials finished and the given chefs and recipes unlocked, then taps scene
 * methods, runs frames, and checks both what is shown and what the Player holds. A sceneLoaded
 * handler is hooked before each test and unhooked after it. It gives every base scene a floor
 * object with one CharacterPosition as the scene loads. Helpers find the newest live root of a
 * scene, look up postcard records by id, re-enter the base, close popups and pick a chef by icon
 * number.
 */
using System;
using System.Linq;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace VeldaVel.Tests
{
    /// <summary>Travel as the host plays it: packing, the trip, arrival, the mail, the album.</summary>
    public class TestTravel
    {
        /// <summary>
        /// Runs before each test, so every scene loaded during it gets BuildScene, the first load
        /// from SplashScene to the base included.
        /// </summary>
        [SetUp]
        public void HookScenes()
        {
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += BuildScene;
        }

        /// <summary>
        /// The event is static, so without this unhook each later test would add one more
        /// subscription and BuildScene would run several times per load.
        /// </summary>
        [TearDown]
        public void UnhookScenes()
        {
            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= BuildScene;
        }

        /// <summary>What the base's scene file holds beyond placeholders: a chef spot.</summary>
        static void BuildScene(Scene scene, LoadSceneMode mode)
        {
            // The last root bearing the loaded scene's name gets the floor; Last throws if no root
            // has that name.
            GameObject root = Engine.roots.Last(r => r.name == scene.name);
            // Only a root carrying a BaseScene component gets a floor; every other scene loads as
            // it is.
            if (root.components.OfType<BaseScene>().Any()) {
                var floor = new GameObject("floor");
                floor.transform.SetParent(root.transform.Find("DefaultObjectsContainer"));
                // This single CharacterPosition is the base's only chef spot; the mail test reads
                // it through characterPositions.Single().
                floor.AddComponent<BaseObject>().characterPositions = new[] { floor.AddComponent<CharacterPosition>() };
            }
        }

        /// <summary>
        /// Starts a game, marks the START, travel and album tutorials finished, unlocks the chefs
        /// passed and four recipes, and saves. It then starts again from the same folder, so the
        /// game runs on what it reads back from that save. The Player is fetched anew after the
        /// restart, because the first one belongs to the game that was reset. Calling it with no
        /// chefs unlocks only the recipes.
        /// </summary>
        static Player StartWith(params string[] chefs)
        {
            string saves = GameRunner.NewSaveFolder();
            GameRunner.StartToBase(saves);
            Player player = Game.GetComponent<Player>();
            player.finishedTutorials.AddRange(new[] { TutorialId.START, TutorialId.TRAVEL_FIRST_TIME, TutorialId.ALBUM_FIRST_TIME });
            player.unlockedChefs.AddRange(chefs);
            player.unlockedRecipes.AddRange(new[] { "raclette", "saganaki", "ensaymada", "moules_frites" });
            Player.Save(player);
            GameRunner.StartToBase(saves);
            GameRunner.RunSeconds(1);
            return Game.GetComponent<Player>();
        }

        static T Scene<T>() where T : Component
        {
            // Skips destroyed roots so a closed copy of the scene is never returned; among live
            // roots with the type's name, the last one is used, and First throws if it has no such
            // component.
            return Engine.roots.Last(r => r.name == typeof(T).Name && !r.destroyed).components.OfType<T>().First();
        }

        static Postcard Card(string id)
        {
            Postcard card = null;
            // MatchSome sets card only when a record with that id exists, so an unknown id yields
            // null.
            Game.instance.postcardJsonRecords.GetRecordById(id).MatchSome(p => card = p);
            return card;
        }

        /// <summary>
        /// Switching to the base and waiting for its chef count is how tests make the base act on
        /// Player edits made since: ended trips, delivered mail.
        /// </summary>
        static void EnterBase()
        {
            SceneSwitcher.SwitchToBaseScene();
            GameRunner.RunSeconds(1);
            // RunUntil fails the test if the label is still empty after its ten-second limit.
            GameRunner.RunUntil(() => GameRunner.Text("BaseScene/chefCountLabel") != "");
        }

        /// <summary>The popup's close button, as the host's "close SCENE".</summary>
        static void Close(string sceneName)
        {
            // Builds a ClosePopUpButton at run time under the newest live root of the popup and
            // clicks it, with the popup's name as the scene to close.
            var button = new GameObject("closeButton");
            button.transform.SetParent(Engine.roots.Last(r => r.name == sceneName && !r.destroyed).transform);
            button.AddComponent<ClosePopUpButton>().currentSceneName = sceneName;
            button.GetComponent<Button>().onClick.Invoke();
            GameRunner.RunSeconds(1);
        }

        /// <summary>
        /// Opens packing, then chef choice, taps the icon numbered icon and confirms. With chefs
        /// sylvie and astrid, icon 1 is Sylvie and icon 2 is Astrid, as the packing test shows.
        /// </summary>
        static void PickChef(int icon)
        {
            GameRunner.Tap("BaseScene", "OpenPackingScene");
            GameRunner.RunSeconds(1);
            GameRunner.Tap("PackingScene", "OnChefButtonClicked");
            GameRunner.RunSeconds(1);
            // No frame runs between the icon tap and Choose; both messages go to the scene in the
            // same frame.
            GameRunner.Tap("ChefPackingScene/inventoryContainer/InventionIngredientIcon" + icon, "OnClicked");
            GameRunner.Tap("ChefPackingScene", "OnChooseButtonClicked");
            GameRunner.RunSeconds(1);
        }

        static string NotificationTitle()
        {
            // Asserting the topmost scene first makes a missing notification fail as a wrong
            // scene, not as a stale title.
            Assert.That(GameRunner.Topmost(), Is.EqualTo("NotificationScene"));
            return Scene<NotificationScene>().titleLabel.text;
        }

        [Test]
        public void PackingPicksAChefAndUpToThreeRecipesAndClearEmptiesBoth()
        {
            Player player = StartWith("sylvie", "astrid");
            GameRunner.Tap("BaseScene", "OpenPackingScene");
            GameRunner.RunSeconds(1);
            PackingScene packing = Scene<PackingScene>();

            GameRunner.Tap("PackingScene", "OnChefButtonClicked");
            GameRunner.RunSeconds(1);
            // Sylvie, the first chef passed to StartWith, is shown first; tapping icon 2 switches
            // the name to Astrid.
            Assert.That(GameRunner.Text("ChefPackingScene/chefNameLabel"), Is.EqualTo("Sylvie"));
            GameRunner.Tap("ChefPackingScene/inventoryContainer/InventionIngredientIcon2", "OnClicked");
            Assert.That(GameRunner.Text("ChefPackingScene/chefNameLabel"), Is.EqualTo("Astrid"));
            GameRunner.Tap("ChefPackingScene", "OnChooseButtonClicked");
            GameRunner.RunSeconds(1);
            // After Choose, the packing chef slot shows Astrid's portrait sprite.
            Assert.That(packing.chefButton.itemImage.sprite.name, Is.EqualTo("chef_astrid_portrait"));

            // The chef picked before is no longer available: the first chef is shown and the loading ends.
            player.travelingChefs.Add(new TravelingChef("astrid", Card("general_airport")));
            GameRunner.Tap("PackingScene", "OnChefButtonClicked");
            GameRunner.RunSeconds(1);
            // Label and overlay state are joined so that one assert checks both: the name falls
            // back to Sylvie and the loading overlay is off.
            Assert.That(GameRunner.Text("ChefPackingScene/chefNameLabel") + " " + Game.instance.loadingOverlay.gameObject.activeSelf, Is.EqualTo("Sylvie False"));
            GameRunner.Tap("ChefPackingScene", "CloseScene");
            GameRunner.RunSeconds(1);
            // Removes the made-up trip so the recipe steps and the Go check run with every chef at
            // home.
            player.travelingChefs.Clear();

            GameRunner.Tap("PackingScene", "OnRecipeButtonsClicked");
            GameRunner.RunSeconds(1);
            // Four recipes are tapped into three slots; the slots keep tap order and the fourth
            // tap, moules_frites, is left out.
            for (int icon = 1; icon <= 4; icon++) {
                GameRunner.Tap("RecipesScene/inventoryContainer/InventionIngredientIcon" + icon, "OnClicked");
            }
            GameRunner.Tap("RecipesScene", "OnPackButtonClicked");
            GameRunner.RunSeconds(1);
            Assert.That(new[] { packing.recipeButton1, packing.recipeButton2, packing.recipeButton3 }.Select(b => b.itemImage.sprite.name),
                Is.EqualTo(new[] { "raclette", "saganaki", "ensaymada" }));

            // Clear brings back the plus sign on both the chef slot and a recipe slot; Go with no
            // chef then raises a notification instead of a trip.
            GameRunner.Tap("PackingScene", "OnClearButtonClicked");
            Assert.That(packing.chefButton.plusSign.activeSelf && packing.recipeButton1.plusSign.activeSelf, Is.True);
            GameRunner.Tap("PackingScene", "OnGoButtonClicked");
            GameRunner.RunSeconds(1);
            Assert.That(NotificationTitle(), Is.EqualTo("No chef selected"));
        }

        [Test]
        public void GoSendsTheChefWithAPostcardSavesAndLeavesOneChefWhoCannotGo()
        {
            Player player = StartWith("sylvie", "astrid");
            PickChef(2);
            GameRunner.Tap("PackingScene", "OnGoButtonClicked");
            GameRunner.RunSeconds(1);

            // Single fails unless Go made exactly one trip.
            TravelingChef trip = player.travelingChefs.Single();
            Assert.That(trip.chefId, Is.EqualTo("astrid"));
            // The trip's postcard must be among those GeneratePostcards offers Astrid when the
            // recipe list is null.
            Assert.That(TravelManager.GeneratePostcards("astrid", null).Select(g => g.postcard.id), Does.Contain(trip.postcardId));
            // The postcard is due at some time from the trip's start to its end.
            Assert.That(trip.timeToSendPostcard, Is.InRange(trip.timeStartedTravel, trip.timeToEndTravel));
            GameRunner.RunUntil(() => GameRunner.Text("BaseScene/chefCountLabel") != "");
            // The departing chef is assigned to the departure_area spot of the base.
            Assert.That(GameRunner.Find("DefaultObjectsContainer/departure_area").GetComponent<CharacterPosition>().assignedChef, Is.EqualTo("astrid"));

            // GameRunner.Start set persistentDataPath to this test's save folder, so starting from
            // it again reloads the saved game. That proves the trip and its postcard id were
            // written.
            GameRunner.StartToBase(Application.persistentDataPath);
            GameRunner.RunSeconds(1);
            Assert.That(Game.GetComponent<Player>().travelingChefs.Single().postcardId, Is.EqualTo(trip.postcardId));
            PickChef(1);
            // With Astrid away, picking Sylvie, the one chef left at home, shows Can't travel.
            Assert.That(NotificationTitle(), Is.EqualTo("Can't travel"));
        }

        [Test]
        public void EndedTripsDeliverTheirPostcardsAndBringTheChefsBack()
        {
            Player player = StartWith("sylvie", "astrid", "kiki");
            // StartTravel records trips directly, without the packing screens.
            TravelManager.StartTravel(new TravelingChef("astrid", Card("general_airport")));
            TravelManager.StartTravel(new TravelingChef("kiki", Card("belgium_bruges")));
            EnterBase();
            // No trip has ended yet, so the mailbox is not full.
            Assert.That(Scene<BaseScene>().mailboxIcon.isFull, Is.False);

            // Taps ReduceTime until every trip has no arrival time left; the loop has no cap of
            // its own and ends only as the taps shorten the trips.
            while (player.travelingChefs.Any(t => t.GetArrivalRemainingTime() > 0)) {
                GameRunner.Tap("Game", "ReduceTime");
            }
            EnterBase();

            // Postcards arrive in the order the trips started, each tagged with its sender, and
            // the ended trips are removed.
            Assert.That(player.receivedPostcards.Select(p => p.id + " from " + p.sender), Is.EqualTo(new[] { "general_airport from astrid", "belgium_bruges from kiki" }));
            Assert.That(player.travelingChefs, Is.Empty);
            Assert.That(Scene<BaseScene>().mailboxIcon.isFull, Is.True);
        }

        [Test]
        public void MailShowsEachPostcardOnceAddsItsFameThenTheQuestAndTheAdOfferOrTheRewards()
        {
            Player player = StartWith("sylvie", "astrid", "kiki");
            Postcard airport = Card("general_airport");
            // sylvie's airport card from an earlier trip is still unopened when the same card comes again.
            player.receivedPostcards.Add(new PlayerPostcard(airport, "sylvie", DateTime.Now));
            TravelManager.StartTravel(new TravelingChef("sylvie", airport));
            TravelManager.StartTravel(new TravelingChef("astrid", Card("belgium_bruges")));
            player.ongoingQuests.Add(new OngoingQuest(new Quest { id = "travel", questType = "travel_general" }));
            // Ending both trips at once delivers a second airport card from Sylvie next to her
            // unopened first one, plus Astrid's Bruges card.
            player.CallTravelersHome();
            EnterBase();
            uint fame = player.currentFameCount;

            GameRunner.Tap("BaseScene", "OpenMailScene");
            GameRunner.RunSeconds(1);
            // Opening the mail adds 5 + 20 fame and marks every received postcard opened,
            // including the older duplicate.
            Assert.That(player.currentFameCount, Is.EqualTo(fame + 5 + 20));
            Assert.That(player.receivedPostcards.All(p => p.isOpened), Is.True);
            Assert.That(GameRunner.Text("PostcardScene/postcardNameLabel"), Is.EqualTo("Airport Lounge"));
            // Closing one postcard shows the next; the airport card is shown once, although two
            // copies were received.
            Close("PostcardScene");
            Assert.That(GameRunner.Text("PostcardScene/postcardNameLabel"), Is.EqualTo("Canals of Bruges"));
            Close("PostcardScene");

            // The travel quest added above now counts 2, one for each delivered trip.
            Assert.That(player.ongoingQuests.Last().progress, Is.EqualTo(2));
            // With no fame level reached, the ad offer follows the last postcard.
            Assert.That(NotificationTitle(), Is.EqualTo("Free gems!"));
            GameRunner.RunSeconds(1);
            // After the popups, the chef button on the single floor spot can be clicked again.
            Assert.That(Scene<BaseScene>().characterPositions.Single().GetComponentInChildren<Button>().interactable, Is.True);

            // An empty mailbox leaves the chefs clickable.
            EnterBase();
            // Two seconds are run here to give the empty mailbox time to settle before the button
            // state is checked.
            GameRunner.Tap("BaseScene", "OpenMailScene");
            GameRunner.RunSeconds(2);
            Assert.That(Scene<BaseScene>().characterPositions.Single().GetComponentInChildren<Button>().interactable, Is.True);

            // Mail that raises the fame level shows the rewards in place of the ad offer.
            player.currentFameCount = 195;
            // Starting from 195, this one airport card raises the fame level, so RewardsScene, not
            // the ad offer, is on top once the postcard closes.
            TravelManager.StartTravel(new TravelingChef("kiki", Card("general_airport")));
            player.CallTravelersHome();
            EnterBase();
            GameRunner.Tap("BaseScene", "OpenMailScene");
            GameRunner.RunSeconds(1);
            Close("PostcardScene");
            Assert.That(GameRunner.Topmost(), Is.EqualTo("RewardsScene"));
        }

        [Test]
        public void AlbumShowsEachChefWrapsAroundAndOpensTheirPostcards()
        {
            Player player = StartWith("sylvie", "astrid", "kiki");
            // Bruges, the airport and Venice go to Sylvie, Paris to Astrid and Athens to Kiki.
            // Sylvie's Bruges card fills the first gold slot, and her airport card fills the first
            // normal slot.
            foreach (string id in new[] { "belgium_bruges", "general_airport", "italy_venice", "france_paris", "greece_athens" }) {
                player.receivedPostcards.Add(new PlayerPostcard(Card(id), id == "france_paris" ? "astrid" : id == "greece_athens" ? "kiki" : "sylvie", DateTime.Now));
            }
            GameRunner.Tap("BaseScene", "OpenAlbumScene");
            GameRunner.RunSeconds(1);

            Assert.That(GameRunner.Text("AlbumScene/chefNameLabel"), Is.EqualTo("Sylvie"));
            Assert.That(GameRunner.Text("AlbumScene/chefDescriptionLabel"), Does.StartWith("Sylvie grew up"));
            Assert.That(Scene<AlbumScene>().chefPoseImage.sprite.name, Is.EqualTo("chef_sylvie_neutral"));
            PostcardThumbnail gold = GameRunner.Find("AlbumScene/goldPostcardsContainer/GoldPostcard0").GetComponent<PostcardThumbnail>();
            PostcardThumbnail normal = GameRunner.Find("AlbumScene/postcardsContainer/Postcard0").GetComponent<PostcardThumbnail>();
            Assert.That(gold.postcardImage.sprite.name + " " + gold.postcardBorder.sprite.name, Is.EqualTo("belgium_bruges border_gold"));
            Assert.That(normal.postcardImage.sprite.name + " " + normal.postcardBorder.sprite.name, Is.EqualTo("general_airport border_normal"));

            GameRunner.Tap("AlbumScene", "OnNextButtonClicked");
            Assert.That(GameRunner.Text("AlbumScene/chefNameLabel"), Is.EqualTo("Astrid"));
            // Astrid has no normal card, so Postcard0 is no longer among the active objects that
            // Find returns.
            Assert.That(GameRunner.Find("AlbumScene/postcardsContainer/Postcard0"), Is.Null);
            GameRunner.Tap("AlbumScene", "OnPreviousButtonClicked");
            // From Astrid, the first Previous goes to Sylvie and the second wraps to Kiki, the
            // last chef.
            GameRunner.Tap("AlbumScene", "OnPreviousButtonClicked");
            Assert.That(GameRunner.Text("AlbumScene/chefNameLabel"), Is.EqualTo("Kiki"));
            // A gold slot reset to blank opens nothing, not the card of the chef shown before.
            gold.GetComponent<Button>().onClick.Invoke();
            GameRunner.RunSeconds(1);
            Assert.That(GameRunner.Topmost(), Is.EqualTo("AlbumScene"));
            // Next wraps from Kiki back to Sylvie, whose first normal thumbnail is the airport
            // card.
            GameRunner.Tap("AlbumScene", "OnNextButtonClicked");

            normal.GetComponent<Button>().onClick.Invoke();
            GameRunner.RunSeconds(1);
            Assert.That(GameRunner.Text("PostcardScene/postcardNameLabel"), Is.EqualTo("Airport Lounge"));
            // With the postcard open, next steps to the chef's next postcard and wraps within that chef's.
            GameRunner.Tap("AlbumScene", "OnNextButtonClicked");
            GameRunner.RunSeconds(1);
            Assert.That(GameRunner.Text("PostcardScene/postcardNameLabel"), Is.EqualTo("Gondolas of Venice"));
            // Sylvie has two normal cards, the airport and Venice, so a second Next comes back to
            // the airport.
            GameRunner.Tap("AlbumScene", "OnNextButtonClicked");
            GameRunner.RunSeconds(1);
            Assert.That(GameRunner.Text("PostcardScene/postcardNameLabel"), Is.EqualTo("Airport Lounge"));

            // A chef id that is not among the unlocked chefs draws no details; the loading ends and the tutorial starts.
            Close("PostcardScene");
            Close("AlbumScene");
            // Removing the album tutorial from the finished list makes the album start it when
            // entered.
            player.finishedTutorials.Remove(TutorialId.ALBUM_FIRST_TIME);
            // pierre was never unlocked by StartWith.
            SceneSwitcher.SwitchToAlbumScene("pierre");
            GameRunner.RunSeconds(1);
            Assert.That(GameRunner.Topmost() + " " + Game.instance.loadingOverlay.gameObject.activeSelf, Is.EqualTo("TutorialScene False"));
        }

        [Test]
        public void TripTimesFollowThePostcardFame()
        {
            // No chefs are needed; only the config and the TravelingChef constructor are used.
            StartWith();
            GlobalConfig config = Game.instance.globalConfig;
            // Each listed fame is paired with its configured trip time. Twenty trips per fame must
            // each last half to one and a half times that time; for example, a config value of 10
            // allows 5 to 15.
            foreach (var (fame, gone) in new[] { (5, config.gone5), (10, config.gone10), (20, config.gone20), (50, config.gone50), (100, config.gone100) }) {
                for (int i = 0; i < 20; i++) {
                    var trip = new TravelingChef("kiki", new Postcard { id = "p", fame = fame });
                    Assert.That(trip.travelTime, Is.InRange(gone * 0.5f, gone * 1.5f), "fame " + fame);
                    // The postcard is due between the halfway point and the end of the trip, both
                    // in minutes; 0.01 minutes of slack absorbs rounding.
                    Assert.That((trip.timeToSendPostcard - trip.timeStartedTravel).TotalMinutes, Is.InRange(trip.travelTime / 2 - 0.01, trip.travelTime + 0.01));
                }
            }
            // An unknown fame has no configured time: the minimum 3-minute trip, postcard at 2.
            var shortTrip = new TravelingChef("kiki", new Postcard { id = "p", fame = 7 });
            Assert.That(shortTrip.travelTime, Is.EqualTo(3f));
            Assert.That((shortTrip.timeToSendPostcard - shortTrip.timeStartedTravel).TotalMinutes, Is.EqualTo(2).Within(0.01));
        }

        [Test]
        public void PostcardChoiceReadsTheGameRecordsKeepsGeneralCardsAndCapsAt100()
        {
            StartWith();
            // This call reads the game's own postcard records. General_airport is kept even with a
            // chance of 0, and the results come in falling order of chance.
            Assert.That(TravelManager.GeneratePostcards("sylvie", new[] { "raclette" }).Select(g => g.postcard.id + ":" + g.successChance),
                Is.EqualTo(new[] { "switzerland_zermatt:80", "belgium_bruges:50", "greece_athens:10", "general_airport:0" }));

            // The chef chance of 90 and the recipe-type chance of 20 both match Sylvie and the
            // cheese recipe; the result is held at 100.
            var rich = new Postcard { id = "rich", chef = "sylvie", chefChance = 90, recipeType = "cheese", recipeTypeChance = 20, recipeGeo = "", recipe = "" };
            var cheese = new Recipe { id = "raclette", type = "cheese", geography = "swiss" };
            // This overload takes the received postcards, the postcard records and the recipes as
            // arguments, so rich is the only candidate and Single holds.
            GeneratedPostcard[] capped = TravelManager.GeneratePostcards("sylvie", new[] { "raclette" }, new PlayerPostcard[0], new[] { rich }, new[] { cheese });
            Assert.That(capped.Single().successChance, Is.EqualTo(100));
        }
    }
}
