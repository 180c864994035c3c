using System;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using Wellador;
using static VeldaVel.Tests.GameRunner;

namespace VeldaVel.Tests
{
    public class TestBaseHub
    {
        /// <summary>
        /// A row name ends in its index digit, and Transform.Find returns null for a missing child
        /// whose name ends in a digit even under a placeholder, so a row is found only once the
        /// game creates it (ROW + 2 gives ".../QuestContainer2").
        /// </summary>
        const string TOP = "QuizListScene/topUICanvas/";
        const string ROW = "QuestsScene/questContainers/QuestContainer";

        /// <summary>
        /// Read from Game on each use rather than kept, so after StartToBase it gives whatever
        /// Player component Game carries then.
        /// </summary>
        static Player Player { get { return Game.GetComponent<Player>(); } }

        /// <summary>The seven day buttons that the daily login's scene file would hold.</summary>
        static void BuildDayButtons(Scene scene, LoadSceneMode mode)
        {
            // The placeholders would leave loginRewardButtons as an empty array, so the seven
            // buttons are made here; index 0 to 6 stands for day 1 to 7.
            if (scene.name == "DailyLoginScene") {
                // Last takes the newest root of that name, since the root of a scene being
                // replaced can still sit in roots until the end of the frame.
                GameObject root = Engine.roots.Last(r => r.name == scene.name);
                root.GetComponent<DailyLoginScene>().loginRewardButtons = Enumerable.Range(1, 7)
                    .Select(i => Placeholders.MakeChild(root, "RewardButton" + i).GetComponent<LoginRewardButton>()).ToArray();
            }
        }

        [SetUp]
        public void Hook() { UnityEngine.SceneManagement.SceneManager.sceneLoaded += BuildDayButtons; }

        [TearDown]
        public void Unhook() { UnityEngine.SceneManagement.SceneManager.sceneLoaded -= BuildDayButtons; }

        static NotificationScene Notification()
        {
            GameObject root = Find("NotificationScene");
            // Gives null while no notification scene is loaded, which the tests poll for.
            return root == null ? null : root.GetComponent<NotificationScene>();
        }

        static int ShownLoginDay()
        {
            // Destroyed roots are skipped because Destroy only takes effect at the end of the
            // frame, so a just-unloaded login scene may still be listed.
            var scene = Engine.roots.Last(r => r.name == "DailyLoginScene" && !r.destroyed).GetComponent<DailyLoginScene>();
            // The shown day's button is tinted (255, 255, 204, 255), which converts to Color (1,
            // 1, 0.8, 1); FindIndex gives the button's index, e.g. 2 for the third, plus one gives
            // day 3, and no tinted button gives -1 + 1 = 0.
            return Array.FindIndex(scene.loginRewardButtons, b => b.GetComponent<Image>().color.Equals((Color)new Color32(255, 255, 204, 255))) + 1;
        }

        /// <summary>A started game, START tutorial done, logins the given days back, saved.</summary>
        static string SaveWithLogins(params int[] daysBack)
        {
            string saves = NewSaveFolder();
            StartToBase(saves);
            // Marking START as finished keeps the tutorial from opening over the scenes these
            // tests look at.
            Player.finishedTutorials.Add(TutorialId.START);
            // For daysBack (2, 1) the player logged in yesterday and the day before, at the
            // current time of day.
            Player.loginDates = daysBack.Select(d => DateTime.Now.AddDays(-d)).ToList();
            VeldaVel.Player.Save(Player);
            return saves;
        }

        /// <summary>Reopens the quests from the base until row N shows.</summary>
        static void OpenQuests(int row)
        {
            // Unloading first makes the next tap build a new QuestsScene, which fills its rows
            // from the current ongoing quests.
            Wellador.SceneManager.UnloadScene("QuestsScene");
            RunSeconds(0.2f);
            Tap("BaseScene", "OpenQuestsScene");
            // Placeholder texts start empty, so a non-empty nameLabel means the game has filled
            // that row.
            RunUntil(() => Text(ROW + row + "/nameLabel") != "");
        }

        [Test]
        public void BaseShowsCountsMailboxDropUpAndTheActiveTheme()
        {
            string saves = NewSaveFolder();
            StartToBase(saves);
            var baseScene = Find("BaseScene").GetComponent<BaseScene>();
            Assert.That(baseScene.mailboxIcon.isFull, Is.False);
            Assert.That(baseScene.backgroundRenderer.sprite.name, Is.EqualTo("collectible_default_bg"));
            // Two taps check that the drop-up container toggles open and closed.
            Tap("BaseScene", "OnDropUpContainerClicked");
            Assert.That(baseScene.dropUpContainer.activeSelf, Is.True);
            Tap("BaseScene", "OnDropUpContainerClicked");
            Assert.That(baseScene.dropUpContainer.activeSelf, Is.False);

            Player.currentActiveTheme = "forest";
            // MatchSome adds the postcard only if the record exists; without it the mailbox stays
            // empty and the later assertion fails.
            Game.instance.postcardJsonRecords.GetRecordById("france_paris").MatchSome(p => Player.receivedPostcards.Add(new PlayerPostcard(p, "sylvie", DateTime.Now)));
            VeldaVel.Player.Save(Player);
            // Restarting from the same folder shows what the save kept: the forest theme's
            // background and a full mailbox.
            StartToBase(saves);

            baseScene = Find("BaseScene").GetComponent<BaseScene>();
            Assert.That(baseScene.mailboxIcon.isFull, Is.True);
            Assert.That(baseScene.backgroundRenderer.sprite.name, Is.EqualTo("collectible_forest_bg"));
        }

        [Test]
        public void StartTutorialPagesThenQuizListAndNotAgainAfterRestart()
        {
            string saves = NewSaveFolder();
            StartToBase(saves);
            RunUntil(() => Text("TutorialScene/messageLabel").StartsWith("Welcome"));
            Tap("TutorialScene", "OnClickDetected");
            Assert.That(Text("TutorialScene/messageLabel"), Does.StartWith("Great chefs"));
            Tap("TutorialScene", "OnClickDetected");
            var assetManager = Game.GetComponent<AssetBundleManager>();
            // Checked right after the last page, before the frames that load the quiz list; once
            // its top bar shows level 1 the bundle must be gone.
            Assert.That(assetManager.HasLoadedAssetBundle(BundleType.BASE_SCENE_BUNDLE), Is.True, "kept until the quiz list has loaded");
            RunUntil(() => Text(TOP + "fameLevelLabel") == "1");
            Assert.That(assetManager.HasLoadedAssetBundle(BundleType.BASE_SCENE_BUNDLE), Is.False);
            Assert.That(Player.finishedTutorials, Does.Contain(TutorialId.START));

            StartToBase(saves);
            // Two seconds give a tutorial time to appear if the finished START tutorial had not
            // been saved.
            RunSeconds(2);
            Assert.That(Find("TutorialScene"), Is.Null);
            Assert.That(Topmost(), Is.EqualTo("DailyLoginScene"));
        }

        [Test]
        public void NewDayOpensTheLoginWhoseCollectRewardsSavesAndLeadsToQuests()
        {
            // Logins two days and one day back make today the third day in a row.
            string saves = SaveWithLogins(2, 1);
            StartToBase(saves);
            RunUntil(() => Find("DailyLoginScene") != null);
            Assert.That(ShownLoginDay(), Is.EqualTo(3));

            Tap("DailyLoginScene", "OnCollectButtonClicked");
            RunUntil(() => Text("NotificationScene/mainLabel") != "");
            // Day 3 pays 3 gems, which the notification's text repeats.
            Assert.That(Player.currentGemCount, Is.EqualTo(3));
            Assert.That(Text("NotificationScene/titleLabel"), Is.EqualTo("Congratulations!"));
            Assert.That(Text("NotificationScene/mainLabel"), Is.EqualTo("You received 3 <sprite=0> for logging in today!"));
            Notification().button1.onClick.Invoke();
            RunUntil(() => Text(ROW + "0/nameLabel") != "");
            // Collecting adds today's date to the two earlier ones.
            Assert.That(Player.loginDates.Count, Is.EqualTo(3));

            StartToBase(saves);
            // After a restart the same day the login does not open again and the gem count stays
            // at 3, so the reward is not paid twice.
            RunUntil(() => Topmost() == "QuestsScene");
            Assert.That(Player.currentGemCount, Is.EqualTo(3));
        }

        [Test]
        public void LoginStreakRules()
        {
            // The folder is not kept; this only starts a game with the START tutorial done.
            SaveWithLogins();
            // No logins gives day 1; three days in a row gives day 4; a gap yesterday starts over
            // at day 1; a full seven-day run starts again at day 1; a login today shows nothing.
            var cases = new (int[] daysBack, bool shown, int day)[] {
                (new int[0], true, 1), (new[] { 3, 2, 1 }, true, 4), (new[] { 3, 2 }, true, 1),
                (new[] { 7, 6, 5, 4, 3, 2, 1 }, true, 1), (new[] { 1, 0 }, false, 0),
            };
            foreach (var c in cases) {
                // Used as the assertion message, so a failure names its case.
                string days = string.Join(",", c.daysBack);
                Player.loginDates = c.daysBack.Select(d => DateTime.Now.AddDays(-d)).ToList();
                Assert.That(DailyLoginManager.CanShowDailyLogin(), Is.EqualTo(c.shown), days);
                if (c.shown) {
                    DailyLoginManager.ShowDailyLogin(null);
                    RunSeconds(0.2f);
                    Assert.That(ShownLoginDay(), Is.EqualTo(c.day), days);
                    // Showing the login clears the dates when it starts over at day 1 and keeps
                    // them otherwise; nothing is added until rewards are collected.
                    Assert.That(Player.loginDates.Count, Is.EqualTo(c.day == 1 ? 0 : c.daysBack.Length), days);
                    // Unloaded before the next case so that ShownLoginDay reads the new scene.
                    Wellador.SceneManager.UnloadScene("DailyLoginScene");
                    RunSeconds(0.2f);
                }
            }
        }

        [Test]
        public void QuestsAreListedClaimedAbandonedAndRefilledOnANewDay()
        {
            string saves = SaveWithLogins();
            OpenQuests(2);
            // Waiting for row 2 means three rows, all quests for fame level 1.
            Assert.That(Player.ongoingQuests.Count(q => q.fameReqMin <= 1), Is.EqualTo(3));

            OngoingQuest claimed = Player.ongoingQuests[0];
            // Progress 10 makes the first row offer Claim, as asserted next.
            claimed.progress = 10;
            OpenQuests(0);
            Assert.That(Text(ROW + "0/questButtonLabel"), Is.EqualTo("Claim"));
            Tap(ROW + "0", "OnButtonClicked");
            RunUntil(() => Notification() != null);
            Assert.That(Player.ongoingQuests, Does.Not.Contain(claimed));
            Assert.That(Notification().mainLabel.text, Is.EqualTo("You earned " + Player.currentFameCount + " fame and " + Player.currentGemCount + " gems!"));
            Notification().button1.onClick.Invoke();
            RunUntil(() => Notification() == null);
            // Claiming leaves two quests, so the third row is not created again.
            Assert.That(Find(ROW + "2"), Is.Null);

            // Tapping an unfinished quest asks whether to abandon it; button2 (no) keeps it and
            // button1 (yes) abandons it, so claim and abandon together leave 3 - 1 - 1 = 1 quest.
            Tap(ROW + "0", "OnButtonClicked");
            RunUntil(() => Notification() != null);
            Notification().button2.onClick.Invoke();
            RunSeconds(0.2f);
            Tap(ROW + "0", "OnButtonClicked");
            RunUntil(() => Notification() != null);
            Notification().button1.onClick.Invoke();
            RunSeconds(0.2f);
            Assert.That(Player.ongoingQuests.Count, Is.EqualTo(1));

            // A last login yesterday makes the restart a new day, so the daily login opens first
            // and the quest list is refilled to two quests.
            Player.loginDates = new List<DateTime> { DateTime.Now.AddDays(-1) };
            VeldaVel.Player.Save(Player);
            StartToBase(saves);
            RunUntil(() => Topmost() == "DailyLoginScene");
            OpenQuests(1);
            Assert.That(Player.ongoingQuests.Count, Is.EqualTo(2));
        }

        [Test]
        public void QuestDrawReachesEveryEligibleQuestAndStopsWhenTooFewAreLeft()
        {
            SaveWithLogins();
            OpenQuests(2);
            var questsScene = Find("QuestsScene").GetComponent<QuestsScene>();
            Quest[] eligible = questsScene.GetQuestsWithFameRange();
            Assert.That(eligible.Select(q => q.fameReqMin).Distinct(), Is.EqualTo(new[] { 1 }));
            // Six quests need fame level 1, all with fameReqMin 1.
            Assert.That(eligible, Has.Length.EqualTo(6));

            Player.ongoingQuests.Clear();
            // GetRandomQuest is private, so it is called through reflection.
            var draw = typeof(QuestsScene).GetMethod("GetRandomQuest", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // With six quests, a uniform draw would miss a given one in all 300 tries with odds of
            // (5/6)^300, about 2e-24.
            var drawn = Enumerable.Range(0, 300).Select(i => ((Quest)draw.Invoke(questsScene, new object[] { eligible })).id).Distinct();
            Assert.That(drawn, Is.EquivalentTo(eligible.Select(q => q.id)));

            Player.initialQuestSetup = false;
            // The last four eligible quests are ongoing, and initialQuestSetup is false, so
            // opening the quests fills in the other two.
            Player.ongoingQuests = eligible.Skip(2).Select(q => new OngoingQuest(q)).ToList();
            OpenQuests(1);
            Assert.That(Player.ongoingQuests.Count, Is.EqualTo(6));
            // Once all six are ongoing, no quest is left to draw and the draw gives null.
            Assert.That(draw.Invoke(questsScene, new object[] { eligible }), Is.Null);
        }

        [Test]
        public void QuestHooksAddProgressAndSave()
        {
            string saves = SaveWithLogins();
            var ids = new[] { "invent_any", "invent_cheese", "invent_french", "travel_any", "travel_with_sylvie", "travel_to_paris", "quiz_question_small", "quiz_set_one", "store_furniture_one", "store_skin_one" };
            var records = new JsonRecord<Quest>();
            records.LoadAllRecordsFromFile("base_scene_bundle", "quests", Game.GetComponent<AssetBundleManager>(), false);
            // The ten quests are set up in the order of ids, which is the order of the progress
            // array checked at the end.
            records.GetRecordsByIds(ids).MatchSome(quests => Player.ongoingQuests = quests.Select(q => new OngoingQuest(q)).ToList());
            Recipe raclette = null;
            Game.instance.recipeJsonRecords.GetRecordById("raclette").MatchSome(r => raclette = r);
            Postcard paris = null;
            Game.instance.postcardJsonRecords.GetRecordById("france_paris").MatchSome(p => paris = p);

            var manager = Game.GetComponent<QuestManager>();
            manager.HandleInventQuest(new[] { raclette });
            // The postcard is sent with astrid, so travel_with_sylvie does not count it.
            manager.HandleTravelQuest(new[] { new PlayerPostcard(paris, "astrid", DateTime.Now) });
            manager.HandleQuizQuestionQuest(null);
            manager.HandleQuizSetQuest(null);
            manager.HandleStoreQuest(new StoreItem { category = "furniture" });
            manager.HandleStoreQuest(new StoreItem { category = "skins" });

            // The progress is read after a restart, so it must have been saved by the hooks
            // themselves.
            StartToBase(saves);
            // Raclette counts for invent_any and invent_cheese but not invent_french; the Paris
            // postcard counts for travel_any and travel_to_paris; each quiz and store hook adds 1
            // to its quest.
            Assert.That(Player.ongoingQuests.Select(q => q.progress), Is.EqualTo(new[] { 1, 1, 0, 1, 0, 1, 1, 1, 1, 1 }));
        }

        [Test]
        public void FameCrossingALevelShowsRewardsOverTheQuizAndTheTopBarFollows()
        {
            StartToBase(NewSaveFolder());
            RunUntil(() => Find("TutorialScene") != null);
            Tap("TutorialScene", "OnClickDetected");
            Tap("TutorialScene", "OnClickDetected");
            RunUntil(() => Text(TOP + "fameCountLabel") == "0");
            // GainFame adds 100 fame, and the top bar follows at once.
            Tap("QuizListScene", "GainFame");
            Assert.That(Text(TOP + "fameCountLabel"), Is.EqualTo("100"));

            Tap("QuizListScene/scrollContentContainer/QuizSetContainer 1", "OnContainerClicked");
            RunUntil(() => Text("QuizScene/answerLabel4") != "");
            // The answer buttons are not in a fixed order, so the one labelled Spatula is looked
            // up.
            int answer = Enumerable.Range(1, 4).First(i => Text("QuizScene/answerLabel" + i) == "Spatula");
            Tap("QuizScene", "OnAnswerButton" + answer + "Clicked");
            // The right answer lifts fame from 100 to 200, which is the level 2 threshold.
            RunUntil(() => Text("RewardsScene/fameLevelLabel") == "2");
            Assert.That(Player.currentFameLevel, Is.EqualTo(2u));
            Assert.That(Player.unlockedChefs, Does.Contain("sylvie"));
            Assert.That(Player.unlockedIngredients, Is.EquivalentTo(new[] { "cheese", "potato", "onion", "flour", "butter" }));

            Tap("RewardsScene", "OnCloseButtonClicked");
            // The level 2 tutorial opens over the quiz, which stays loaded while the rewards scene
            // closes.
            RunUntil(() => Text("TutorialScene/messageLabel").Contains("level 2"));
            Assert.That(Find("QuizScene"), Is.Not.Null);
            Assert.That(Find("RewardsScene"), Is.Null);

            Tap("TutorialScene", "OnClickDetected");
            Tap("TutorialScene", "OnClickDetected");
            RunSeconds(1);
            Tap("QuizScene", "OnQuizListSceneButtonClicked");
            RunUntil(() => Text(TOP + "fameCountLabel") == "200");
            Assert.That(Text(TOP + "fameLevelLabel"), Is.EqualTo("2"));
            Assert.That(Find(TOP + "fameLevelIcon").GetComponent<Image>().sprite.name, Is.EqualTo("cardicon_topaz"));

            // Back at the base, the player keeps no handler of the closed list's top bar.
            Tap("QuizListScene/topUICanvas", "ReturnToBase");
            RunUntil(() => Find("QuizListScene") == null);
            var handlers = new[] { "currentFameCountChanged", "currentGemCountChanged", "onLeveledUp" }
                .Select(e => (Delegate)typeof(VeldaVel.Player).GetField(e, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Player));
            Assert.That(handlers.Where(h => h != null).SelectMany(h => h.GetInvocationList()).Select(h => h.Target).OfType<TopUI>(), Is.Empty);
        }

        [Test]
        public void FameLevelThresholdsAndLevelUpPastTheTop()
        {
            StartToBase(NewSaveFolder());
            // Level 2 starts at 200 and level 5 at 3000; 2999 is still level 4, and 100000 stays
            // at 5, the top level.
            var expected = new Dictionary<uint, string> { { 0, "1" }, { 199, "1" }, { 200, "2" }, { 2999, "4" }, { 3000, "5" }, { 100000, "5" } };
            foreach (var pair in expected) {
                Assert.That(FameLevel.GetFameLevelWithAmount(Game.instance.fameLevelRecords, pair.Key).id, Is.EqualTo(pair.Value), pair.Key.ToString());
            }

            var raised = new List<uint>();
            Player.onLeveledUp += raised.Add;
            // Fame goes from 0 to 2900, jumping from level 1 to 4, then to 3100 (level 5), then to
            // 5000, still level 5.
            Player.currentFameCount = 2900;
            Player.currentFameCount = 3100;
            Player.currentFameCount = 5000;
            // Each change raises onLeveledUp at most once, with the new level only: 4 rather than
            // 2, 3 and 4, and nothing for 5000.
            Assert.That(raised, Is.EqualTo(new[] { 4u, 5u }));
            Assert.That(Player.currentFameLevel, Is.EqualTo(5u));
        }

        [Test]
        public void NotificationsAreLocalizedCloseWithoutAHandlerAndQueue()
        {
            StartToBase(NewSaveFolder());
            Game.GetComponent<LocalizationManager>().currentLanguage = "zhCN";
            NotificationScene.LocalizeThenCreateAndShow(new[] { "UI_QUEST_ABANDON_HEADER", "UI_QUEST_ABANDON_MESSAGE", "UI_YES", "UI_NO" });
            NotificationScene.LocalizeThenCreateAndShow(new[] { "UI_CONGRATULATIONS", "UI_DAILY_LOGIN_MESSAGE", "UI_OK" },
                new[] { null, new LocalizationVariables("5", "<sprite=0>"), null });
            RunUntil(() => Notification() != null);

            NotificationScene first = Notification();
            // Both notifications are queued, but only one is on screen at a time.
            Assert.That(Engine.roots.Count(r => r.name == "NotificationScene"), Is.EqualTo(1));
            // "UI_YES" goes on button1, so under zhCN it reads 是.
            Assert.That(first.button1.GetComponentInChildren<TMP_Text>(true).text, Is.EqualTo("是"));
            // No handler was given, yet button2 still closes the notification and lets the queued
            // one in.
            first.button2.onClick.Invoke();
            RunUntil(() => Notification() != null && Notification() != first);

            NotificationScene second = Notification();
            Assert.That(second.mainLabel.text, Is.EqualTo("今日登录奖励：5 <sprite=0>！"));
            // Only one button text is given, so button2 is hidden.
            Assert.That(second.button2.gameObject.activeSelf, Is.False);
            second.button1.onClick.Invoke();
            RunSeconds(0.2f);
            Assert.That(Notification(), Is.Null);

            // A scene queued without parameters lets the next queued scene in when it closes.
            Wellador.SceneManager.QueueScene("QuizListScene", null, new BundleLoadingParameters(new[] { BundleType.QUIZ_LIST_BUNDLE, BundleType.INGREDIENTS_BUNDLE, BundleType.CHEF_ICONS_BUNDLE }, Game.GetComponent<AssetBundleManager>()), LoadSceneType.PUSH);
            NotificationScene.LocalizeThenCreateAndShow(new[] { "UI_CONGRATULATIONS", "UI_DAILY_LOGIN_MESSAGE", "UI_OK" });
            // The quiz list's top bar showing a level means it is up while the notification queued
            // after it is still held back.
            RunUntil(() => Text(TOP + "fameLevelLabel") != "");
            Assert.That(Notification(), Is.Null);
            Wellador.SceneManager.UnloadScene("QuizListScene");
            RunUntil(() => Notification() != null);
        }
    }
}
