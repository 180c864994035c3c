/*
 * Plays through the quiz list and quiz scenes: set visibility by fame, buying locked sets, trivia
 * and typed answers, hints, completion medals, resuming after a restart and failed quiz loads.
 * ToQuizList restarts the game on a save folder and taps through tutorials until the list shows
 * its first tile; OpenSet opens a tile and waits for the question indicator. Get looks up live
 * components across all engine roots, and answers go in through Choose, by matching label text, or
 * through Type. Fame and gem values are checked against the scoring the assert messages spell out.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NUnit.Framework;
using TMPro;
using UnityEngine;

namespace VeldaVel.Tests
{
    public class TestQuizzes
    {
        /// <summary>
        /// Tile paths end with a space and a 1-based display position, e.g. TILE + "2"; the
        /// position depends on the view, so tile 1 is set 003 in the available view once 001 and
        /// 002 are finished.
        /// </summary>
        const string TILE = "QuizListScene/scrollContentContainer/QuizSetContainer ";

        static T Get<T>() where T : Component
        {
            // The roots are copied with ToArray before scanning. Under the Component constraint, c
            // != null uses Unity's overloaded comparison, so destroyed components are skipped and
            // the last live one is returned.
            return Engine.roots.ToArray().SelectMany(r => r.components).OfType<T>().LastOrDefault(c => c != null);
        }

        /// <summary>Starts the game and goes on to the quiz list as a player does, through the tutorials.</summary>
        static Player ToQuizList(string saves)
        {
            GameRunner.StartToBase(saves);
            // At most 20 half-second rounds: tap the tutorial if one is shown, otherwise switch
            // from the base, until the quiz list is on top.
            for (int i = 0; i < 20 && GameRunner.Topmost() != "QuizListScene"; i++) {
                if (GameRunner.Find("TutorialScene") != null) {
                    GameRunner.Tap("TutorialScene", "OnClickDetected");
                } else if (GameRunner.Find("BaseScene") != null) {
                    GameRunner.Tap("BaseScene", "SwitchToQuizListScene");
                }
                GameRunner.RunSeconds(0.5f);
            }
            // Waiting for tile 1 as well ensures the list has been filled, not just opened.
            GameRunner.RunUntil(() => GameRunner.Topmost() == "QuizListScene" && GameRunner.Find(TILE + "1") != null);
            return Game.GetComponent<Player>();
        }

        static QuizScene OpenSet(int tile)
        {
            GameRunner.Tap(TILE + tile, "OnContainerClicked");
            // A non-empty indicator such as "1 / 10" means the question has loaded; the extra 0.2
            // s lets its labels and buttons fill in.
            GameRunner.RunUntil(() => Get<QuizScene>() != null && Get<QuizScene>().quizNumberIndicatorLabel.text != "");
            GameRunner.RunSeconds(0.2f);
            return Get<QuizScene>();
        }

        static void Click(UnityEngine.UI.Button button)
        {
            button.onClick.Invoke();
            GameRunner.RunSeconds(0.5f);
        }

        static void Type(QuizScene quiz, string answer)
        {
            quiz.answerInputField.TypeAndSubmit(answer);
            GameRunner.RunSeconds(0.2f);
        }

        static void Choose(QuizScene quiz, string choice)
        {
            TMP_Text[] labels = { quiz.answerLabel1, quiz.answerLabel2, quiz.answerLabel3, quiz.answerLabel4 };
            // FindIndex returns −1 when no label matches, so n becomes 0 and the assert below
            // fails with the missing choice.
            int n = System.Array.FindIndex(labels, l => l.text == choice) + 1;
            Assert.That(n, Is.GreaterThan(0), "No choice " + choice);
            // SendMessage calls the handler directly, which reaches even a button that has been
            // made non-interactable.
            quiz.SendMessage("OnAnswerButton" + n + "Clicked");
            GameRunner.RunSeconds(0.2f);
        }

        static List<FinishedQuizQuestion> Solved(string set, int count, uint fame)
        {
            // Ids are zero-padded to two digits, e.g. "001_01" to "001_10"; every question gets
            // the same fame, so Solved("001", 10, 75) totals 750.
            return Enumerable.Range(1, count).Select(i => new FinishedQuizQuestion { quizQuestionId = set + "_" + i.ToString("D2"), fameRewardsEarned = fame }).ToList();
        }

        [Test]
        public void QuizListShowsSetsUpToTheFameReachedAndTheCompletedOnes()
        {
            Player player = ToQuizList(GameRunner.NewSaveFolder());
            Assert.That(GameRunner.Text(TILE + "1/quizTypeLabel"), Does.StartWith("Trivia").And.Contain("(0/10)"));
            // With no fame only set 001 is listed.
            Assert.That(GameRunner.Find(TILE + "2"), Is.Null, "set 002 needs 100 fame");

            player.currentFameCount = 300;
            player.finishedQuizSets.AddRange(new[] { "001", "002" });
            player.finishedQuizQuestionMap["001"] = Solved("001", 10, 75);
            player.finishedQuizQuestionMap["002"] = Solved("002", 10, 95);
            player.finishedQuizQuestionMap["003"] = Solved("003", 3, 100);
            GameRunner.Tap("QuizListScene", "ShowCompletedQuizSets");
            GameRunner.RunSeconds(0.5f);
            // Tile 1 in the completed view is set 001 and shows 10 × 75 = 750.
            Assert.That(GameRunner.Text(TILE + "1/gemCountLabel"), Is.EqualTo("750"));
            var tile = GameRunner.Find(TILE + "2").GetComponent<QuizSetContainer>();
            Assert.That(tile.quizTypeLabel.text, Does.StartWith("Ingredients").And.Contain("(10/10)"));
            Assert.That(tile.doneLabel.gameObject.activeSelf && tile.medalImage.gameObject.activeSelf, Is.True, "done label and medal");
            // Set 002's ten answers total 950, which shows the gold medal.
            Assert.That(tile.medalImage.sprite.name, Is.EqualTo("medal_gold"));

            GameRunner.Tap("QuizListScene", "ShowAvailableQuizSets");
            Assert.That(GameRunner.Text(TILE + "1/quizTypeLabel"), Does.StartWith("Dishes").And.Contain("(3/10)"));
            // In the available view set 003 comes first, showing 3 of its 10 answers done.
            Assert.That(GameRunner.Text(TILE + "1/fameCountLabel"), Is.EqualTo("5"));
            Assert.That(GameRunner.Find(TILE + "2"), Is.Null, "set 004 needs 800 fame");
        }

        [Test]
        public void LockedSetAsksThenTakesTheGemsOrOffersTheStore()
        {
            string saves = GameRunner.NewSaveFolder();
            Player player = ToQuizList(saves);
            player.currentFameCount = 300;
            GameRunner.Tap("QuizListScene", "ShowAvailableQuizSets");

            GameRunner.Tap(TILE + "3", "OnContainerClicked");
            GameRunner.RunSeconds(0.5f);
            // A fresh save lacks the gems for set 003.
            Assert.That(Get<NotificationScene>().titleLabel.text, Is.EqualTo("Not enough gems"));
            Click(Get<NotificationScene>().button1);
            Assert.That(Get<ItemStoreScene>(), Is.Not.Null);

            // Restarting on the same folder resets the scene, and the fields are set again
            // afterwards.
            player = ToQuizList(saves);
            player.currentGemCount = 7;
            player.currentFameCount = 300;
            GameRunner.Tap("QuizListScene", "ShowAvailableQuizSets");
            GameRunner.Tap(TILE + "3", "OnContainerClicked");
            GameRunner.RunSeconds(0.5f);
            Assert.That(Get<NotificationScene>().mainLabel.text, Does.Contain("5"));
            Click(Get<NotificationScene>().button1);
            // The confirm button does not charge; the gems are taken only when the success
            // notice's OK is pressed.
            Assert.That(player.currentGemCount, Is.EqualTo(7), "gems are taken on the success notice's OK");
            Click(Get<NotificationScene>().button1);
            GameRunner.RunUntil(() => Get<QuizScene>() != null && Get<QuizScene>().quizNumberIndicatorLabel.text != "");

            // 7 − 5 = 2 gems remain.
            Assert.That(player.currentGemCount, Is.EqualTo(2));
            Assert.That(Get<QuizScene>().photoContainer.sprite.name, Is.EqualTo("dish_raclette"), "a dish quiz");
            // The purchase is saved, and tapping the tile again opens the quiz without asking.
            Assert.That(ToQuizList(saves).purchasedQuizSets, Does.Contain("003"));
            GameRunner.Tap(TILE + "3", "OnContainerClicked");
            GameRunner.RunUntil(() => GameRunner.Topmost() == "QuizScene");
        }

        [Test]
        public void TriviaRewardsTheRightChoiceAndChargesTheWrongOnes()
        {
            Player player = ToQuizList(GameRunner.NewSaveFolder());
            QuizScene quiz = OpenSet(1);
            Assert.That(quiz.questionLabel.text, Is.EqualTo("Which kitchen tool is used to flip pancakes?"));
            string[] shown = { quiz.answerLabel1.text, quiz.answerLabel2.text, quiz.answerLabel3.text, quiz.answerLabel4.text };
            Assert.That(shown, Is.EquivalentTo(new[] { "Spatula", "Grater", "Ladle", "Whisk" }));

            Choose(quiz, "Ladle");
            Assert.That(quiz.messageLabel.text, Does.Contain("Incorrect"));
            UnityEngine.UI.Button ladle = new[] { quiz.answerButton1, quiz.answerButton2, quiz.answerButton3, quiz.answerButton4 }[System.Array.IndexOf(shown, "Ladle")];
            // A wrong choice disables its button; choosing it again is reported as already tried
            // and is not charged a second time.
            Assert.That(ladle.interactable, Is.False);
            Choose(quiz, "Ladle");
            Assert.That(quiz.messageLabel.text, Does.Contain("Already tried"));
            Choose(quiz, "Grater");
            Choose(quiz, "Whisk");
            Choose(quiz, "Spatula");

            // Three wrong choices lower the 100-fame reward to 10, which is raised to the floor of
            // 20.
            Assert.That(player.currentFameCount, Is.EqualTo(20), "100 - 3 x 30, floored at scoreMin");
            Assert.That(quiz.messageLabel.text, Does.Contain("Correct!").And.Contain("20"));
            GameRunner.RunSeconds(1.2f);
            Assert.That(quiz.quizNumberIndicatorLabel.text, Is.EqualTo("2 / 10"));
            Choose(quiz, "Rice");
            // The next question answered right at the first try adds the full 100 (20 → 120).
            Assert.That(player.currentFameCount, Is.EqualTo(120));
        }

        [Test]
        public void TypedAnswersAreGradedGreenYellowOrRedAndNavigate()
        {
            Player player = ToQuizList(GameRunner.NewSaveFolder());
            // 600 fame makes the second tile a typed-answer set with a photo.
            player.currentFameCount = 600;
            GameRunner.Tap("QuizListScene", "ShowAvailableQuizSets");
            QuizScene quiz = OpenSet(2);
            Assert.That(quiz.photoContainer.sprite.name, Is.EqualTo("cheese"));

            Type(quiz, "Cheddar");
            Assert.That(quiz.messageLabel.text, Does.Contain("Incorrect"));
            Type(quiz, "cheap");
            // "cheap" is close to the answer, so it earns a near-miss message rather than
            // "Incorrect".
            Assert.That(quiz.messageLabel.text, Does.Contain("Almost there"));
            Type(quiz, "cheap");
            Assert.That(quiz.messageLabel.text, Does.Contain("Already tried"));
            Type(quiz, "Cheese");
            // Only the incorrect and the near answer cost fame, so the repeated "cheap" is not
            // charged: 600 + 70 = 670.
            Assert.That(player.currentFameCount, Is.EqualTo(670), "100 - 20 - 10 = 70");

            GameRunner.RunSeconds(1.2f);
            Assert.That(quiz.quizNumberIndicatorLabel.text, Is.EqualTo("2 / 10"));
            quiz.OnPreviousQuizButtonClicked();
            Assert.That(quiz.quizNumberIndicatorLabel.text, Is.EqualTo("1 / 10"));
            // Going back to a solved question shows its accepted answer.
            Assert.That(quiz.finalAnswerLabel.text, Does.EndWith("Cheese"));
            quiz.OnNextQuizButtonClicked();
            Type(quiz, "potatoes");
            // Lower-case "potatoes" is accepted, as one of the answers listed for that question,
            // and adds 100.
            Assert.That(player.currentFameCount, Is.EqualTo(770), "any of the listed answers");
        }

        [Test]
        public void HintIsBoughtInOrderAfterConfirmingOrTheStoreIsOffered()
        {
            string saves = GameRunner.NewSaveFolder();
            Player player = ToQuizList(saves);
            QuizScene quiz = OpenSet(1);
            quiz.OnHintContainerClicked();
            // On a fresh save there are no gems to buy a hint.
            quiz.OnHintButton1Clicked();
            GameRunner.RunSeconds(0.5f);
            Assert.That(Get<NotificationScene>().titleLabel.text, Is.EqualTo("Not enough gems"));
            Click(Get<NotificationScene>().button1);
            Assert.That(Get<ItemStoreScene>(), Is.Not.Null);

            player = ToQuizList(saves);
            player.currentGemCount = 3;
            quiz = OpenSet(1);
            quiz.OnHintButton2Clicked();
            GameRunner.RunSeconds(0.5f);
            // Hints open only in order, so pressing hint 2 first does nothing.
            Assert.That(GameRunner.Topmost(), Is.EqualTo("QuizScene"), "hint 2 before hint 1");
            quiz.OnHintButton1Clicked();
            GameRunner.RunSeconds(0.5f);
            Assert.That(Get<NotificationScene>().mainLabel.text, Does.Contain("2"));
            Click(Get<NotificationScene>().button1);

            // Hint 1 costs 2 gems (3 → 1), taken on confirm.
            Assert.That(player.currentGemCount, Is.EqualTo(1));
            Assert.That(Get<NotificationScene>().titleLabel.text, Is.EqualTo("Success!"));
            Assert.That(quiz.hintButton1.GetComponentInChildren<TMP_Text>().text, Is.EqualTo("It is flat and wide."));
            Assert.That(quiz.openHintsLabel.GetComponentInChildren<TMP_Text>().text, Does.Contain("(1/3)"));
            ToQuizList(saves);
            // The opened hint is saved and shows again after a restart.
            Assert.That(OpenSet(1).hintButton1.GetComponentInChildren<TMP_Text>().text, Is.EqualTo("It is flat and wide."));
        }

        [Test]
        public void CompletedSetShowsTheMedalForItsTotalAndProgressResumesAfterARestart()
        {
            string saves = GameRunner.NewSaveFolder();
            Player player = ToQuizList(saves);
            // The fame is raised before the set is played.
            player.currentFameCount = 1500;
            QuizScene quiz = OpenSet(1);
            string[] answers = { "Spatula", "Rice", "Yeast" };
            foreach (string answer in answers) {
                Choose(quiz, answer);
                GameRunner.RunSeconds(1.2f);
            }
            Choose(quiz, "Figs");
            // "Figs" is wrong, so the quiz stays on question 4.
            Assert.That(quiz.quizNumberIndicatorLabel.text, Is.EqualTo("4 / 10"));

            ToQuizList(saves);
            quiz = OpenSet(1);
            Assert.That(quiz.quizNumberIndicatorLabel.text, Is.EqualTo("4 / 10"), "resumes at the first unsolved question");
            // After a restart the set reopens at the first unsolved question, and that question's
            // earlier attempt is back in the input field, as kept in quizzes.mck.
            Assert.That(quiz.answerInputField.text, Is.EqualTo("Figs"), "its attempts are kept in quizzes.mck");
            answers = new[] { "Grapes", "Saffron", "Avocado", "Japan", "Yolk", "Almond", "Soybeans" };
            foreach (string answer in answers) {
                Choose(quiz, answer);
                GameRunner.RunSeconds(1.2f);
            }

            // One wrong choice out of ten full rewards gives 1000 − 30 = 970, which earns gold.
            Assert.That(Get<NotificationScene>().mainLabel.text, Is.EqualTo("You finished the quiz and won a medal!"), "970 earns gold");
            Assert.That(Get<NotificationScene>().iconImage.sprite.name, Is.EqualTo("medal_gold"));
            Click(Get<NotificationScene>().button1);
            GameRunner.RunUntil(() => GameRunner.Topmost() == "QuizListScene" && GameRunner.Find(TILE + "1") != null);
            // The finished set leaves the available view and is listed among the completed ones.
            Assert.That(GameRunner.Text(TILE + "1/quizTitleLabel"), Is.Not.EqualTo("Kitchen Basics"));
            GameRunner.Tap("QuizListScene", "ShowCompletedQuizSets");
            Assert.That(GameRunner.Text(TILE + "1/quizTitleLabel"), Is.EqualTo("Kitchen Basics"));
            Assert.That(ToQuizList(saves).finishedQuizSets, Does.Contain("001"));
        }
    

        [Test]
        public void QuizLoadThatFailsIsRejectedOnce()
        {
            string saves = GameRunner.NewSaveFolder();
            ToQuizList(saves);
            // Console.Error is redirected to catch any "already rejected" error, and restored in
            // finally whatever the asserts do.
            var errors = new StringWriter();
            TextWriter standardError = System.Console.Error;
            System.Console.SetError(errors);
            // Each call loads quizzes with a new Quizzes object and the game's bundle manager,
            // runs half a second, and reports whether the load was rejected.
            System.Func<string[], QuizType, bool> rejected = (ids, quizType) => {
                bool caught = false;
                new Quizzes().LoadQuizzes(ids, Game.GetComponent<Wellador.AssetBundleManager>(), quizType, "enUS")
                    .Catch(exception => caught = true);
                GameRunner.RunSeconds(0.5f);
                return caught;
            };
            try {
                Assert.That(rejected(new[] { "001_01" }, QuizType.TRIVIA), Is.True, "quiz_scene_bundle is not loaded at the list");
                QuizScene quiz = OpenSet(1);
                Assert.That(rejected(new[] { "001_01" }, QuizType.DISH), Is.True, "dishes_bundle is not loaded for a trivia set");
                // A request with one question that is not in the records fails as a whole.
                Assert.That(rejected(new[] { "001_01", "001_11" }, QuizType.TRIVIA), Is.True, "001_11 is not in the records");
                Choose(quiz, "Spatula");
                ToQuizList(saves);
                Assert.That(rejected(new[] { "001_01" }, QuizType.TRIVIA), Is.True, "the saved questions' records are not loaded at the list");
            } finally {
                System.Console.SetError(standardError);
            }
            // None of the failing loads rejected its promise more than once.
            Assert.That(errors.ToString(), Does.Not.Contain("already rejected"));
        }
    }
}
