/*
 * Runs one quiz screen for a set of ten questions. It takes the set, quiz type and number id as
 * scene parameters, builds the ten question ids, loads them, and opens on the first question the
 * player has not finished. Each answer comes from four choice buttons for trivia or from typed
 * text otherwise, and goes through HandleQuizAnswering. That method grades it, changes the
 * question's fame deductions, records progress on the Player, saves quizzes and player, then
 * redraws through UpdateDisplayedQuiz. Hints are bought with gems after a confirmation
 * notification. _currentQuizIndex is the shared cursor the handlers use to find the current
 * question in _quizzes.quizQuestions. ReceiveSceneParameters has to fill the set and number id
 * before Start reads them.
 */
using System;
using System.Collections.Generic;
using RSG;
using Wellador;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Debug = Wellador.Debug;

namespace VeldaVel
{
    /// <summary>
    /// Public fields are UI references that Start checks with AssertIfNullFields. Private fields
    /// hold the loaded set, the navigation cursor and the pause state after a correct answer.
    /// </summary>
    public class QuizScene : Wellador.SceneComponent
    {
        /// <summary>
        /// These defaults are overwritten by ReceiveSceneParameters, which reads all three values
        /// from the scene parameters.
        /// </summary>
        private QuizType _currentQuizType = QuizType.TRIVIA;
        private string _currentQuizNumberId = "001";
        /// <summary>
        /// The ten ids built in Start, in navigation order, such as "001_01" through "001_10" for
        /// number id "001".
        /// </summary>
        private string[] _currentQuizIds;
        /// <summary>
        /// Questions keyed by id. Hint purchases, answer history and deductions are stored on these
        /// objects and persisted with SaveQuizzes.
        /// </summary>
        private Quizzes _quizzes;
        private SimpleJSON.JSONNode _localizedStrings;
        /// <summary>
        /// Position of the shown question in _currentQuizIds. The navigation handlers clamp it to
        /// the range 0 to Length - 1.
        /// </summary>
        private int _currentQuizIndex;
        private QuizSet _currentQuizSet;
        /// <summary>
        /// The delays used after a correct answer only resolve while Update keeps ticking this
        /// timer.
        /// </summary>
        PromiseTimer _promiseTimer;
        /// <summary>
        /// Static, so the count carries over from one quiz scene instance to the next. It goes up
        /// once per correct answer and is reset only when HandleSolvedQuizzesAdShowing prompts a
        /// video ad.
        /// </summary>
        public static int solvedQuizzesCount = 0;
        /// <summary>
        /// True during the one-second pause after a correct answer that does not finish the set.
        /// Navigation, hint and back handlers return early while it is set.
        /// </summary>
        private bool _isPlayingCorrectAnimation;
        public GameObject quizContainerCanvas;
        public TMP_Text questionLabel;
        public TMP_Text answerLabel1;
        public TMP_Text answerLabel2;
        public TMP_Text answerLabel3;
        public TMP_Text answerLabel4;
        public Button answerButton1;
        public Button answerButton2;
        public Button answerButton3;
        public Button answerButton4;
        public TMP_Text quizNumberIndicatorLabel;
        public TMP_Text openHintsLabel;
        public TMP_Text messageLabel;
        public TMP_Text finalAnswerLabel;
        public TMP_InputField answerInputField;
        public Image photoContainer;
        public Tooltip tooltip;
        public ImageWithTooltip ingrIcon1;
        public ImageWithTooltip ingrIcon2;
        public ImageWithTooltip ingrIcon3;
        public ImageWithTooltip ingrIcon4;
        public ImageWithTooltip ingrIcon5;
        public Button previousButton;
        public Button nextButton;
        public Button hintButton1;
        public Button hintButton2;
        public Button hintButton3;
        public GameObject triviaSection;
        public GameObject answerInputSection;
        public GameObject messageSection;
        public GameObject answerButtonsSection;
        public GameObject hintContainer;
        public GameObject ingredientListSection;
        public GameObject correctAnimation;
        public GameObject tutorialArrow;

        /// <summary>
        /// Reads the set, type and number id under the keys "quizSet", "quizType" and
        /// "quizNumberId".
        /// </summary>
        public override void ReceiveSceneParameters(SceneParameters sceneParameters)
        {
            _currentQuizSet = GetSceneParameter<QuizSet>("quizSet", sceneParameters);
            _currentQuizType = GetSceneParameter<QuizType>("quizType", sceneParameters);
            _currentQuizNumberId = GetSceneParameter<string>("quizNumberId", sceneParameters);
        }

        private void Start()
        {
            // These strings name fields of this class for the null check below, so renaming a
            // field means renaming its entry here.
            string[] requiredFields = {
                "finalAnswerLabel",
                "ingredientListSection",
                "messageLabel",
                "answerInputField",
                "photoContainer",
                "ingrIcon1",
                "ingrIcon2",
                "ingrIcon3",
                "ingrIcon4",
                "ingrIcon5",
                "openHintsLabel",
                "hintContainer",
                "questionLabel",
                "answerLabel1",
                "answerLabel2",
                "answerLabel3",
                "answerLabel4",
                "answerButton1",
                "answerButton2",
                "answerButton3",
                "answerButton4",
                "previousButton",
                "nextButton",
                "hintButton1",
                "hintButton2",
                "hintButton3",
                "messageSection",
                "answerButtonsSection",
                "quizNumberIndicatorLabel",
                "answerInputSection",
                "triviaSection",
                "tooltip",
                "correctAnimation",
                "quizContainerCanvas",
                "tutorialArrow"
            };

            MiscUtils.AssertIfNullFields(this, requiredFields);

            Debug.Log("QuizScene start");

            _isPlayingCorrectAnimation = false;

            // Unity runs Start before the first Update, so the timer exists by the time Update
            // ticks it.
            _promiseTimer = new PromiseTimer();

            ScreenSwipeDetector screenSwipeDetector = gameObject.GetComponent<ScreenSwipeDetector>();
            // OnDestroy removes this handler again, so the detector keeps no reference to a
            // destroyed scene.
            screenSwipeDetector.onSwipedHorizontally += OnSwipedHorizontally;

            Player player = Game.GetComponent<Player>();
            // Leveling up opens the rewards scene. OnDestroy unsubscribes this handler, but only
            // when a Player is still found.
            player.onLeveledUp += ShowRewardsScene;

            AssetBundleManager assetManager = Game.GetComponent<AssetBundleManager>();
            LocalizationManager localizationManager = Game.GetComponent<LocalizationManager>();
            Debug.Log("### " + player.currentGemCount);
            // Sections stay hidden until UpdateDisplayedQuiz turns on the ones that fit the quiz
            // type.
            triviaSection.SetActive(false);
            hintContainer.SetActive(false);
            triviaSection.SetActive(false);
            answerInputSection.SetActive(false);
            ingredientListSection.SetActive(false);
            questionLabel.transform.parent.gameObject.SetActive(false);
            finalAnswerLabel.transform.parent.gameObject.SetActive(false);

            // The submitted string is ignored. OnSubmitInputField reads the field's text component
            // itself.
            answerInputField.onSubmit.AddListener((string a) => { OnSubmitInputField(); });

            _quizzes = new Quizzes();

            string[] quizIds = new string[10];

            // "D2" pads the number to two digits, so with number id "001" the loop gives "001_01"
            // for i = 0 and "001_10" for i = 9.
            for (int i = 0; i < 10; i++)
            {
                quizIds[i] = _currentQuizNumberId + "_" + (i + 1).ToString("D2");
            }

            _currentQuizIds = quizIds;

            List<string> ingredientRewardIds = new List<string>();
            // Null and empty unlock names are skipped, so the reward fetch below only receives
            // real asset names.
            Action<string> addIngredientRewardIds = (string ingredientUnlocked) =>
            {
                if (ingredientUnlocked != null && ingredientUnlocked != String.Empty)
                {
                    ingredientRewardIds.Add(ingredientUnlocked);
                }
            };

            addIngredientRewardIds(_currentQuizSet.ingredientUnlocked1);
            addIngredientRewardIds(_currentQuizSet.ingredientUnlocked2);
            addIngredientRewardIds(_currentQuizSet.ingredientUnlocked3);
            addIngredientRewardIds(_currentQuizSet.ingredientUnlocked4);
            addIngredientRewardIds(_currentQuizSet.ingredientUnlocked5);

            // The quiz display waits until all ten questions are loaded, because later steps index
            // quizQuestions by these ids. Any failure in the chain ends in the Catch below, which
            // hides the loading overlay.
            _quizzes.LoadQuizzes(quizIds, assetManager, _currentQuizType, localizationManager.currentLanguage)
            .Then(() =>
            {
                // Starts at the current index and moves to the first unfinished question. For
                // example, if "001_01" to "001_03" are finished, index becomes 3 and "001_04" is
                // shown. If every question is finished, the loop changes nothing and the current
                // index is kept.
                string id = _currentQuizIds[_currentQuizIndex];
                int index = 0;
                foreach (string quizId in _currentQuizIds)
                {
                    if (!player.HasFinishedQuizQuestion(quizId))
                    {
                        id = _currentQuizIds[index];
                        _currentQuizIndex = index;
                        break;
                    }
                    index++;
                }

                UpdateVisibleNavButtons();
                // A full redraw (isReset true) of the picked question, which also sets the "n /
                // 10" indicator.
                UpdateDisplayedQuiz(_quizzes.quizQuestions[id], Game.GetComponent<Player>(), true);
                string[] assetIds = new string[] { BundleType.INGREDIENTS_BUNDLE };
                // Returning this promise makes the next Then wait for the reward ingredient
                // sprites before the overlay is hidden. The fetched sprites themselves are not
                // used there.
                return assetManager.FetchAssets<Sprite>(
                    assetIds,
                    ingredientRewardIds.ToArray(),
                    true,
                    true);
            })
            .Then((Sprite[] fetchedAssets) =>
            {
                // The chef portrait is requested without being chained, so the overlay can hide
                // before it arrives.
                if (_currentQuizSet.chefUnlocked != null && _currentQuizSet.chefUnlocked != String.Empty)
                {
                    assetManager.FetchAsset<Sprite>(BundleType.CHEF_ICONS_BUNDLE, "chef_" + _currentQuizSet.chefUnlocked + "_portrait", true, true);
                }

                // Tutorials are handled only after loading succeeds. The Catch branch just logs
                // and hides the overlay.
                Game.instance.loadingOverlay.Hide();
                HandleTutorials();
            })
            .Catch((Exception exception) =>
            {
                Debug.LogError("Three was an error: " + exception);
                Game.instance.loadingOverlay.Hide();
            });
        }

        private void Update()
        {
            // Advances PromiseTimer delays by the frame time, so pending WaitFor calls resolve
            // here.
            _promiseTimer.Update(Time.deltaTime);
        }

        /// <summary>
        /// With isReset true, redraws the parts that depend only on the question: picture,
        /// ingredient icons, trivia text, hint count and index label. With false, as after an
        /// answer, it refreshes only the finished or unfinished state, the answer field and the
        /// hints.
        /// </summary>
        public void UpdateDisplayedQuiz(QuizQuestion quiz, Player player, bool isReset = true)
        {
            AssetBundleManager assetManager = Game.GetComponent<AssetBundleManager>();
            LocalizationManager localizationManager = Game.GetComponent<LocalizationManager>();
            if (isReset)
            {
                // Clears leftovers from the previously shown question, such as the answer
                // animation, tooltip, message and open hint panel.
                correctAnimation.gameObject.SetActive(false);
                tooltip.Hide(0f);
                messageSection.SetActive(false);
                hintContainer.SetActive(false);
                finalAnswerLabel.transform.parent.gameObject.SetActive(false);
                questionLabel.gameObject.SetActive(true);

                // An empty or null ingredient name hides its icon and clears the sprite. Otherwise
                // the icon is shown at once and its sprite is set whenever the uncached fetch
                // completes.
                Action<Image, string, AssetBundleManager> displayIngredientIcon
                = (Image image, string assetName, AssetBundleManager tAssetManager) =>
                {
                    if (assetName != null && assetName != String.Empty)
                    {
                        string[] assetIds = new string[] { BundleType.INGREDIENTS_BUNDLE };
                        tAssetManager.FetchAsset<Sprite>(
                            assetIds,
                            assetName,
                            cacheAssets: false)
                        .Done(asset =>
                        {
                            image.sprite = asset;
                        });
                        image.gameObject.SetActive(true);
                    }
                    else
                    {
                        image.sprite = null;
                        image.gameObject.SetActive(false);
                    }
                };
                // Dish quizzes show the dish photo plus up to five ingredient icons with
                // capitalised tooltip names. Empty ingredient slots are hidden by the helper
                // above.
                if (_currentQuizType == QuizType.DISH)
                {
                    assetManager.FetchAsset<Sprite>(BundleType.DISHES_BUNDLE,
                    quiz.dishImage,
                    cacheAssets: false)
                    .Done(asset =>
                    {
                        photoContainer.sprite = asset;
                    });
                    ingrIcon1.SetTooltipText(MiscUtils.CapitalizeFirstLetters(quiz.dishIngr1));
                    ingrIcon2.SetTooltipText(MiscUtils.CapitalizeFirstLetters(quiz.dishIngr2));
                    ingrIcon3.SetTooltipText(MiscUtils.CapitalizeFirstLetters(quiz.dishIngr3));
                    ingrIcon4.SetTooltipText(MiscUtils.CapitalizeFirstLetters(quiz.dishIngr4));
                    ingrIcon5.SetTooltipText(MiscUtils.CapitalizeFirstLetters(quiz.dishIngr5));

                    displayIngredientIcon(ingrIcon1.gameObject.GetComponent<Image>(), quiz.dishIngr1, assetManager);
                    displayIngredientIcon(ingrIcon2.gameObject.GetComponent<Image>(), quiz.dishIngr2, assetManager);
                    displayIngredientIcon(ingrIcon3.gameObject.GetComponent<Image>(), quiz.dishIngr3, assetManager);
                    displayIngredientIcon(ingrIcon4.gameObject.GetComponent<Image>(), quiz.dishIngr4, assetManager);
                    displayIngredientIcon(ingrIcon5.gameObject.GetComponent<Image>(), quiz.dishIngr5, assetManager);
                }
                else if (_currentQuizType == QuizType.INGREDIENT)
                {
                    string[] assetIds = new string[] { BundleType.INGREDIENTS_BUNDLE };
                    // The ingredient picture is cached (cacheAssets true), unlike the
                    // dish and trivia pictures.
                    assetManager.FetchAsset<Sprite>(
                        assetIds,
                        quiz.ingr,
                        cacheAssets: true)
                    .Done(asset =>
                    {
                        photoContainer.sprite = asset;
                    });
                }
                else
                {
                    string[] assetIds = new string[] { BundleType.QUIZ_TRIVIA_BUNDLE };

                    assetManager.FetchAsset<Sprite>(
                        assetIds,
                        quiz.triviaImage,
                        cacheAssets: false)
                    .Done(asset =>
                    {
                        photoContainer.sprite = asset;
                    });

                    // Only trivia shows the question panel and the trivia section here. The
                    // unfinished branch below hides the question panel for ingredient quizzes.
                    questionLabel.transform.parent.gameObject.SetActive(true);
                    questionLabel.SetText(quiz.triviaQuestion);
                    triviaSection.SetActive(true);
                }

                // Refreshes the "(n/3)" hint label for the question at _currentQuizIndex. This
                // matches quiz whenever callers pass the current question.
                UpdateHintsCount();

                // Shows a 1-based position, for example "4 / 10" when _currentQuizIndex is 3.
                quizNumberIndicatorLabel.SetText((_currentQuizIndex + 1).ToString() + " / " + _currentQuizIds.Length.ToString());
            }

            // A finished question hides both answer inputs and shows the solution plus the reward
            // that was earned.
            if (player.HasFinishedQuizQuestion(quiz.id))
            {
                answerInputSection.SetActive(false);
                answerButtonsSection.SetActive(false);
                string answer = String.Empty;

                switch (_currentQuizType)
                {
                    case QuizType.TRIVIA:
                        answer = quiz.triviaAnswer;
                        break;
                    case QuizType.DISH:
                        answer = quiz.dishAnswer;
                        break;
                    case QuizType.INGREDIENT:
                        answer = quiz.ingrAnswer;
                        break;
                }
                // Only the text before the first comma is shown. An answer list such as "a,b"
                // displays its first entry, capitalised by MiscUtils.
                answer = MiscUtils.CapitalizeFirstLetters(answer.Split(',')[0]);

                // The label appears once the localized prefix resolves, so it can show up a moment
                // after the rest of the redraw.
                localizationManager.GetLocalizedText("UI_QUIZ_ANSWER_PREFIX", assetManager)
                .Then((string answerPrefix) =>
                {
                    finalAnswerLabel.SetText("<color=#008912FF>" + answerPrefix + "<color=\"black\"> " + answer);
                    finalAnswerLabel.transform.parent.gameObject.SetActive(true);
                });

                // Reward is scoreMax plus the accumulated deductions, raised to scoreMin if lower.
                // For example, with scoreMax 100, deductions -30 and scoreMin 10, the reward is
                // 70. With deductions -95 it would be 5, so it is raised to 10.
                // HandleQuizAnswering uses the same formula.
                long fameReward = Game.instance.globalConfig.scoreMax + quiz.fameRewardDeductions;
                if (fameReward < Game.instance.globalConfig.scoreMin) { fameReward = Game.instance.globalConfig.scoreMin; }

                string correctText = "UI_CORRECT";

                // A reward of 100 or more counts as perfect, the same threshold used when the
                // answer is graded.
                if (fameReward >= 100)
                {
                    correctText = "UI_PERFECT";
                }

                messageSection.SetActive(true);
                // LocalizableText replaces %s1 with the localized text for correctText, followed
                // by the reward number.
                messageLabel.GetComponent<LocalizableText>().Setup("<color=#008912FF> %s1 <sprite=1>" + fameReward, correctText, localizationManager, assetManager);
            }
            else
            {
                // Unfinished questions default to the typed-answer section. Trivia swaps it for
                // the four choice buttons.
                answerInputSection.SetActive(true);
                if (_currentQuizType == QuizType.TRIVIA)
                {
                    questionLabel.SetText(quiz.triviaQuestion);
                    answerInputSection.SetActive(false);
                    answerButtonsSection.SetActive(true);
                }
                else if (_currentQuizType == QuizType.INGREDIENT)
                {
                    questionLabel.transform.parent.gameObject.SetActive(false);
                }

                string[] choices = null;

                // Choices are shuffled once per question and kept on the question object.
                // Revisiting it shows the same order, and OnAnswerButtonClicked maps a button
                // index back to the same choice.
                if (quiz.randomizedChoices == null)
                {
                    quiz.randomizedChoices = QuizQuestion.GetRandomizedChoices(quiz);
                }

                choices = quiz.randomizedChoices;

                // Choice index 0 to 3 fills the label and button of the same number.
                for (var i = 0; i < choices.Length; i++)
                {
                    string choice = choices[i];
                    Button choiceButton = null;

                    switch (i)
                    {
                        case 0:
                            answerLabel1.SetText(choice);
                            choiceButton = answerButton1;
                            break;
                        case 1:
                            answerLabel2.SetText(choice);
                            choiceButton = answerButton2;
                            break;
                        case 2:
                            answerLabel3.SetText(choice);
                            choiceButton = answerButton3;
                            break;
                        case 3:
                            answerLabel4.SetText(choice);
                            choiceButton = answerButton4;
                            break;
                    }

                    // A choice already in the answer history is disabled, so the same guess cannot
                    // be clicked twice.
                    if (quiz.answerHistory.Contains(choice))
                    {
                        choiceButton.interactable = false;
                    }
                    else
                    {
                        choiceButton.interactable = true;
                    }
                }
            }

            // The typed field shows the most recent guess, or is cleared when there is none.
            if (quiz.answerHistory.Count > 0)
            {
                answerInputField.text = quiz.answerHistory[quiz.answerHistory.Count - 1];
            }
            else
            {
                answerInputField.text = string.Empty;
            }

            // Hints are refreshed on every redraw because hintsPurchased is stored per question.
            UpdateShownHints();
        }

        /// <summary>
        /// Sets the hint label to the localized hint word plus the purchase count, for example
        /// "(2/3)" after two purchases.
        /// </summary>
        private void UpdateHintsCount()
        {
            QuizQuestion quizQuestion = _quizzes.quizQuestions[_currentQuizIds[_currentQuizIndex]];
            LocalizationManager localizationManager = Game.GetComponent<LocalizationManager>();
            AssetBundleManager assetManager = Game.GetComponent<AssetBundleManager>();

            LocalizableText locText = openHintsLabel.GetComponentInChildren<LocalizableText>();
            locText.Setup("%s1 (" + quizQuestion.hintsPurchased.ToString() + "/3)", "UI_QUIZ_SCENE_HINT", localizationManager, assetManager);
        }

        private void UpdateVisibleNavButtons()
        {
            if (_currentQuizIndex <= 0)
            {
                previousButton.gameObject.SetActive(false);
            }
            else
            {
                previousButton.gameObject.SetActive(true);
            }

            if (_currentQuizIndex >= _currentQuizIds.Length - 1)
            {
                nextButton.gameObject.SetActive(false);
            }
            else
            {
                nextButton.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Purchased hints show their text and the most recently bought one gets the outline. The
        /// next hint shows a purchase prompt and any later ones show a locked label. For example,
        /// with hintsPurchased at 1, button 1 is outlined with hint1, button 2 offers purchase and
        /// button 3 is locked.
        /// </summary>
        private void UpdateShownHints()
        {
            QuizQuestion quizQuestion = _quizzes.quizQuestions[_currentQuizIds[_currentQuizIndex]];
            TMP_Text hintButton1Text = hintButton1.GetComponentInChildren<TMP_Text>();
            TMP_Text hintButton2Text = hintButton2.GetComponentInChildren<TMP_Text>();
            TMP_Text hintButton3Text = hintButton3.GetComponentInChildren<TMP_Text>();
            AssetBundleManager assetManager = Game.GetComponent<AssetBundleManager>();
            LocalizationManager localizationManager = Game.GetComponent<LocalizationManager>();

            // Every outline is cleared first so only the case below re-enables one.
            hintButton1.GetComponent<Outline>().enabled = false;
            hintButton2.GetComponent<Outline>().enabled = false;
            hintButton3.GetComponent<Outline>().enabled = false;

            switch (quizQuestion.hintsPurchased)
            {
                case 1:
                    hintButton1.GetComponent<Outline>().enabled = true;
                    hintButton1Text.SetText(quizQuestion.hint1);
                    hintButton2Text.GetComponent<LocalizableText>().Setup("%s1 2 <sprite=0>", "UI_PURCHASE_HINT", localizationManager, assetManager);
                    hintButton3Text.GetComponent<LocalizableText>().Setup("%s1 3", "UI_LOCKED_HINT", localizationManager, assetManager);
                    break;
                case 2:
                    hintButton2.GetComponent<Outline>().enabled = true;
                    hintButton1Text.SetText(quizQuestion.hint1);
                    hintButton2Text.SetText(quizQuestion.hint2);
                    hintButton3Text.GetComponent<LocalizableText>().Setup("%s1 3 <sprite=0>", "UI_PURCHASE_HINT", localizationManager, assetManager);
                    break;
                case 3:
                    hintButton3.GetComponent<Outline>().enabled = true;
                    hintButton1Text.SetText(quizQuestion.hint1);
                    hintButton2Text.SetText(quizQuestion.hint2);
                    hintButton3Text.SetText(quizQuestion.hint3);
                    break;
                // Covers zero purchases, and any count outside 1 to 3.
                default:
                    hintButton1Text.GetComponent<LocalizableText>().Setup("%s1 1 <sprite=0>", "UI_PURCHASE_HINT", localizationManager, assetManager);
                    hintButton2Text.GetComponent<LocalizableText>().Setup("%s1 2", "UI_LOCKED_HINT", localizationManager, assetManager);
                    hintButton3Text.GetComponent<LocalizableText>().Setup("%s1 3", "UI_LOCKED_HINT", localizationManager, assetManager);
                    break;
            }
        }

        /// <summary>
        /// Only logs the new amount.
        /// </summary>
        public void OnGemCountChanged(uint amount)
        {
            Debug.Log("Gem count has changed to " + amount);
        }

        /// <summary>
        /// The three hint buttons map to indices 0, 1 and 2 for OnHintButtonClicked.
        /// </summary>
        public void OnHintButton1Clicked()
        {
            OnHintButtonClicked(0);
        }

        public void OnHintButton2Clicked()
        {
            OnHintButtonClicked(1);
        }

        public void OnHintButton3Clicked()
        {
            OnHintButtonClicked(2);
        }

        /// <summary>
        /// Starts a hint purchase. Only the next unbought hint can be bought, so buttonIndex has to
        /// equal hintsPurchased. With one hint bought, only the second button (index 1) gets past
        /// the checks. The purchase itself waits for the player to confirm.
        /// </summary>
        private void OnHintButtonClicked(uint buttonIndex)
        {
            QuizQuestion currentQuiz = _quizzes.quizQuestions[_currentQuizIds[_currentQuizIndex]];
            Player player = Game.GetComponent<Player>();

            Debug.Log("Button index" + buttonIndex.ToString() + " has been clicked!");
            Debug.Log("hints purchased " + currentQuiz.hintsPurchased);

            // All three hints are bought, so nothing is left to purchase.
            if (currentQuiz.hintsPurchased >= 3)
                return;

            // Clicks on hints that are already bought or still locked are ignored.
            if (buttonIndex != currentQuiz.hintsPurchased)
                return;

            // With fewer gems than gemCostHint, a notice appears instead. Its confirm action
            // closes the notification and opens the item store.
            if (player.currentGemCount <= 0 || player.currentGemCount < Game.instance.globalConfig.gemCostHint)
            {
                UnityEngine.Events.UnityAction notEnoughGemsAction = () =>
                {
                    Wellador.SceneManager.UnloadScene("NotificationScene");
                    SceneSwitcher.SwitchToItemStoreScene();
                };

                string[] notEnoughGemsLabelIds = new string[] {
                            "UI_NOTIF_NOT_ENOUGH_GEMS_HEADER",
                            "UI_NOTIF_NOT_ENOUGH_GEMS_MESSAGE",
                            "UI_OK",
                            "UI_CANCEL"
                        };

                NotificationScene.LocalizeThenCreateAndShow(
                    notEnoughGemsLabelIds,
                    null,
                    notEnoughGemsAction);
                return;
            }

            // The cost is read once here, so the confirm message and the later deduction use the
            // same value.
            uint gemCost = Game.instance.globalConfig.gemCostHint;

            string[] labelIds = new string[] {
                        "UI_PURCHASE_HINT_HEADER",
                        "UI_PURCHASE_HINT_MESSAGE",
                        "UI_YES",
                        "UI_NO"
                    };

            // Lined up with labelIds, so only the message (index 1) gets the cost inserted as a
            // variable.
            LocalizationVariables[] variables = new LocalizationVariables[] {
                        null,
                        new LocalizationVariables(gemCost.ToString()),
                        null,
                        null
                    };

            // Nothing changes until the confirm action runs.
            UnityEngine.Events.UnityAction confirmedAction = () =>
            {
                OnContinuedHintPurchase(player, currentQuiz, gemCost);
            };

            NotificationScene.LocalizeThenCreateAndShow(
                labelIds,
                variables,
                confirmedAction);
        }

        /// <summary>
        /// Completes a confirmed hint purchase. It takes the gems, plays a sound, increments
        /// hintsPurchased, saves quizzes and player, refreshes the hint UI, and replaces the
        /// confirmation with a success notice.
        /// </summary>
        private void OnContinuedHintPurchase(Player player, QuizQuestion currentQuiz, uint gemCost)
        {
            // Gems are deducted only when the count is above zero. OnHintButtonClicked has already
            // required at least gemCostHint.
            if (player.currentGemCount > 0)
            {
                player.currentGemCount -= gemCost;
            }

            SfxManager sfxManager = Game.GetComponent<SfxManager>();
            AudioSource audioSource = Game.GetComponent<AudioSource>();
            audioSource.PlayOneShot(sfxManager.GetPreloadedSfx(SfxList.TREASURE_MEDIUM));

            // Incrementing the count unlocks the next hint in UpdateShownHints and moves the
            // outline to it.
            currentQuiz.hintsPurchased++;
            _quizzes.SaveQuizzes();
            // Player.Save returns the player, which is assigned back to the local variable.
            player = Player.Save(player);

            UpdateHintsCount();
            UpdateShownHints();
            // The confirmation is unloaded before the success notice is created, so the two do not
            // stack.
            Wellador.SceneManager.UnloadScene("NotificationScene");

            string[] labelIds = new string[] {
                    "UI_SUCCESS",
                    "UI_PURCHASE_HINT_SUCCESS",
                    "UI_OK"
                };

            NotificationScene.LocalizeThenCreateAndShow(
                labelIds,
                null,
                null,
                null,
                null,
                null,
                true);
        }

        /// <summary>
        /// Toggles the hint panel and hides the tutorial arrow that may point at it. Hints are
        /// refreshed only when the panel opens.
        /// </summary>
        public void OnHintContainerClicked()
        {
            if (_isPlayingCorrectAnimation)
            {
                return;
            }

            tutorialArrow.SetActive(false);

            if (hintContainer.activeSelf)
            {
                hintContainer.SetActive(false);
            }
            else
            {
                hintContainer.SetActive(true);
                UpdateShownHints();
            }
        }

        /// <summary>
        /// Moves to the next question, staying at the last index. For example, at index 9 of 10 the
        /// increment gives 10, which is set back to 9. The next button is hidden there by
        /// UpdateVisibleNavButtons anyway.
        /// </summary>
        public void OnNextQuizButtonClicked()
        {
            if (_isPlayingCorrectAnimation)
            {
                return;
            }

            _currentQuizIndex++;

            if (_currentQuizIndex >= _currentQuizIds.Length)
            {
                _currentQuizIndex = _currentQuizIds.Length - 1;
            }

            SfxManager sfxManager = Game.GetComponent<SfxManager>();
            AudioSource audioSource = Game.GetComponent<AudioSource>();
            audioSource.PlayOneShot(sfxManager.GetPreloadedSfx(SfxList.WHOOSH));
            // The hint panel is closed so it does not carry over to another question's hints.
            hintContainer.SetActive(false);
            UpdateVisibleNavButtons();
            // Called with the default isReset true, so the new question is fully redrawn.
            UpdateDisplayedQuiz(_quizzes.quizQuestions[_currentQuizIds[_currentQuizIndex]], Game.GetComponent<Player>());
        }

        /// <summary>
        /// Moves to the previous question, staying at index 0.
        /// </summary>
        public void OnPreviousQuizButtonClicked()
        {
            if (_isPlayingCorrectAnimation)
            {
                return;
            }

            _currentQuizIndex--;
            if (_currentQuizIndex < 0)
            {
                _currentQuizIndex = 0;
            }

            SfxManager sfxManager = Game.GetComponent<SfxManager>();
            AudioSource audioSource = Game.GetComponent<AudioSource>();
            audioSource.PlayOneShot(sfxManager.GetPreloadedSfx(SfxList.WHOOSH));
            hintContainer.SetActive(false);
            UpdateVisibleNavButtons();
            UpdateDisplayedQuiz(_quizzes.quizQuestions[_currentQuizIds[_currentQuizIndex]], Game.GetComponent<Player>());
        }

        /// <summary>
        /// The four answer buttons map to indices 0 to 3 of the stored randomized choices.
        /// </summary>
        public void OnAnswerButton1Clicked()
        {
            OnAnswerButtonClicked(0);
        }

        public void OnAnswerButton2Clicked()
        {
            OnAnswerButtonClicked(1);
        }

        public void OnAnswerButton3Clicked()
        {
            OnAnswerButtonClicked(2);
        }

        public void OnAnswerButton4Clicked()
        {
            OnAnswerButtonClicked(3);
        }

        /// <summary>
        /// Answer buttons are shown only for trivia, so triviaAnswer is the expected answer.
        /// sanitizeAnswer is false, so the chosen text keeps its case.
        /// </summary>
        private void OnAnswerButtonClicked(int answerIndex)
        {
            QuizQuestion quizQuestion = _quizzes.quizQuestions[_currentQuizIds[_currentQuizIndex]];
            HandleQuizAnswering(quizQuestion.randomizedChoices[answerIndex], quizQuestion.triviaAnswer, false);
        }

        /// <summary>
        /// Handles a typed answer for dish and ingredient quizzes. Ingredient quizzes compare
        /// against ingrAnswer and all other types against dishAnswer.
        /// </summary>
        private void OnSubmitInputField()
        {
            // A submit caused by cancelling the field is ignored.
            if (answerInputField.wasCanceled)
            {
                return;
            }

            QuizQuestion quizQuestion = _quizzes.quizQuestions[_currentQuizIds[_currentQuizIndex]];
            string correctAnswer = string.Empty;

            if (_currentQuizType == QuizType.INGREDIENT)
            {
                correctAnswer = quizQuestion.ingrAnswer;
            }
            else
            {
                correctAnswer = quizQuestion.dishAnswer;
            }

            // Reads the text component's displayed text instead of the field value. A leading
            // zero-width space (U+200B) is treated as blank input, like an empty string.
            string currentAnswer = answerInputField.textComponent.text;
            if (currentAnswer == string.Empty || string.IsNullOrEmpty(currentAnswer) || currentAnswer.Length <= 0 || currentAnswer[0] == '\u200B')
            {
                Debug.Log("Input is blank.");
                return;
            }

            HandleQuizAnswering(currentAnswer, correctAnswer, true);
        }

        /// <summary>
        /// A positive direction goes to the previous question and a negative one to the next. Zero
        /// does nothing. Both paths respect the animation lock in the called handlers.
        /// </summary>
        private void OnSwipedHorizontally(int direction)
        {
            if (direction > 0)
            {
                OnPreviousQuizButtonClicked();
            }
            else if (direction < 0)
            {
                OnNextQuizButtonClicked();
            }
        }

        /// <summary>
        /// Leaves for the quiz list, unloading bundles first. It is blocked during the
        /// correct-answer pause.
        /// </summary>
        public void OnQuizListSceneButtonClicked()
        {
            if (_isPlayingCorrectAnimation)
            {
                return;
            }

            SwitchToQuizListScene();
        }

        public void OnBaseSceneButtonClicked()
        {
            if (_isPlayingCorrectAnimation)
            {
                return;
            }

            // A "MainQuizCanvas" object, if one exists, is destroyed before switching to the base
            // scene.
            GameObject quizCanvas = GameObject.Find("MainQuizCanvas");
            if (quizCanvas != null)
            {
                Destroy(quizCanvas);
            }

            SceneSwitcher.SwitchToBaseScene(null, true);
        }

        /// <summary>
        /// Grades one answer. The trimmed text is checked against the answer history: repeats only
        /// show a message and change nothing. New answers are added to the history, lowercased when
        /// sanitizeAnswer is set, then graded by QuizQuestion.GetAnswerMatchColor. Correct answers
        /// pay out fame and record progress, while near misses and wrong answers add deductions.
        /// Every new answer ends with a save and a non-reset redraw.
        /// </summary>
        private void HandleQuizAnswering(string currentAnswer, string correctAnswer, bool sanitizeAnswer)
        {
            currentAnswer = currentAnswer.Trim();
            Debug.Log("[" + currentAnswer + "] ?= [" + correctAnswer + "]");

            SfxManager sfxManager = Game.GetComponent<SfxManager>();
            AudioSource audioSource = Game.GetComponent<AudioSource>();
            LocalizationManager localizationManager = Game.GetComponent<LocalizationManager>();
            AssetBundleManager assetManager = Game.GetComponent<AssetBundleManager>();

            QuizQuestion quizQuestion = _quizzes.quizQuestions[_currentQuizIds[_currentQuizIndex]];

            Animator animator = correctAnimation.GetComponent<Animator>();
            TMP_Text animationText = correctAnimation.transform.GetComponentInChildren<TMP_Text>();

            // The history check uses the trimmed text before lowercasing, so a typed repeat counts
            // only when it matches a stored entry exactly.
            if (quizQuestion.answerHistory.Contains(currentAnswer))
            {
                animator.gameObject.SetActive(true);
                // Rebind resets the animator so the trigger replays the entry animation from the
                // start each time.
                animator.Rebind();
                animator.SetTrigger("EnterTrigger");

                string[] labelIds = new string[] { "UI_ALREADY_ENTERED", "UI_TRY_AGAIN" };

                messageLabel.GetComponent<LocalizableText>().Setup(
                    "<color=#FF9900FF>%s1 <color=\"black\">%s2",
                    labelIds,
                    localizationManager,
                    assetManager);
                messageSection.SetActive(true);
                Debug.LogWarning("currentAnswer " + currentAnswer + " is in history");

                animationText.GetComponent<LocalizableText>().Setup(
                    "%s1",
                    "UI_ALREADY_ENTERED",
                    localizationManager,
                    assetManager);
                animationText.color = new Color32(255, 153, 0, 255);
                return;
            }

            // Stored before lowercasing, so the history, the disabled choice buttons and the input
            // field keep the case as entered.
            quizQuestion.answerHistory.Add(currentAnswer);

            if(sanitizeAnswer)
            {
                currentAnswer = currentAnswer.ToLower();
            }

            Player player = Game.GetComponent<Player>();

            animator.gameObject.SetActive(true);
            animator.Rebind();
            animator.SetTrigger("EnterTrigger");
            // The result is kept on the question as correctAnswerColor. GREEN means correct,
            // YELLOW a near miss, and anything else wrong.
            AnswerMatchColors answerMatchColor = QuizQuestion.GetAnswerMatchColor(currentAnswer, correctAnswer);
            quizQuestion.correctAnswerColor = answerMatchColor;

            if (answerMatchColor == AnswerMatchColors.GREEN)
            {
                Debug.Log("### Correct!");
                animationText.color = new Color32(0, 137, 18, 255);
                // Same reward formula as the display: scoreMax plus deductions, raised to
                // scoreMin. A result of 100 or more counts as perfect and plays the heavier sound.
                long fameReward = Game.instance.globalConfig.scoreMax + quizQuestion.fameRewardDeductions;
                if (fameReward < Game.instance.globalConfig.scoreMin) { fameReward = Game.instance.globalConfig.scoreMin; }
                string correctText = null;

                if (fameReward >= 100) // perfect
                {
                    audioSource.PlayOneShot(sfxManager.GetPreloadedSfx(SfxList.TREASURE_HEAVY));
                    correctText = "UI_PERFECT";
                }
                else
                {
                    audioSource.PlayOneShot(sfxManager.GetPreloadedSfx(SfxList.TREASURE_MEDIUM));
                    correctText = "UI_CORRECT";
                }

                correctAnimation.GetComponentInChildren<LocalizableText>().Setup(
                    "%s1",
                    correctText,
                    localizationManager,
                    assetManager);

                // The earned reward is stored with the finished question. The set total later sums
                // these stored rewards.
                FinishedQuizQuestion finishedQuestion = new FinishedQuizQuestion();
                finishedQuestion.quizQuestionId = quizQuestion.id;
                finishedQuestion.fameRewardsEarned = (uint)fameReward;
                player.AddFinishedQuizQuestion(finishedQuestion);

                // Checked after AddFinishedQuizQuestion, so answering the last open question sets
                // hasFinishedSet to true.
                bool hasFinishedSet = true;
                foreach (string id in _currentQuizIds)
                {
                    if (!player.HasFinishedQuizQuestion(id))
                    {
                        hasFinishedSet = false;
                        break;
                    }
                }

                answerButtonsSection.SetActive(false);
                messageSection.SetActive(true);
                messageLabel.GetComponent<LocalizableText>()
                    .Setup("%s1 <sprite=0> " + fameReward.ToString(),
                    correctText,
                    localizationManager,
                    assetManager);

                player.currentFameCount += (uint)fameReward;
                Debug.LogWarning("Increased fame by " + fameReward.ToString() + ". Current fame is now: " + Game.GetComponent<Player>().currentFameCount);
                // Saves the quizzes here and again at the end of the method.
                _quizzes.SaveQuizzes();
                solvedQuizzesCount++;

                QuestManager questManager = Game.GetComponent<QuestManager>();
                // The quest manager is told about every correctly answered question.
                questManager.HandleQuizQuestionQuest(quizQuestion);

                // Finishing the set sums the rewards from finishedQuizQuestionMap for this set id
                // and shows the completion notice after 0.5 seconds. This branch does not set the
                // navigation lock.
                if (hasFinishedSet)
                {
                    player.AddFinishedQuizSets(_currentQuizSet.id);
                    uint totalFameReward = 0;
                    foreach (FinishedQuizQuestion finishedQuizQuestion in player.finishedQuizQuestionMap[_currentQuizSet.id])
                    {
                        totalFameReward += finishedQuizQuestion.fameRewardsEarned;
                    }

                    _promiseTimer.WaitFor(0.5f).Then(()=>
                    {
                        OnFinishedQuizSet(player, totalFameReward);
                    });
                }
                else
                {
                    // Locks navigation for one second, then advances. The flag is cleared before
                    // OnNextQuizButtonClicked runs, because that handler returns early while it is
                    // set.
                    _isPlayingCorrectAnimation = true;
                    _promiseTimer.WaitFor(1.0f).Then(()=>
                    {_isPlayingCorrectAnimation = false;
                        OnNextQuizButtonClicked();
                        HandleSolvedQuizzesAdShowing();
                    });
                }
            }
            else if (answerMatchColor == AnswerMatchColors.YELLOW)
            {
                audioSource.PlayOneShot(sfxManager.GetPreloadedSfx(SfxList.FAILURE_SHORT));
                Debug.Log("### Try Again!");
                animationText.GetComponent<LocalizableText>().Setup(
                    "%s1",
                    "UI_ALMOST_THERE",
                    localizationManager,
                    assetManager);
                animationText.color = new Color32(248, 138, 0, 255);
                // A near miss adds guessAlmost to the deductions, which lowers the reward a later
                // correct answer can earn.
                quizQuestion.fameRewardDeductions += Game.instance.globalConfig.guessAlmost;

                messageSection.SetActive(true);
                string[] labelIds = new string[] { "UI_ALMOST_THERE", "UI_TRY_AGAIN" };

                messageLabel.GetComponent<LocalizableText>().Setup(
                    "<color=#F88A00FF>%s1 <color=\"black\">%s2",
                    labelIds,
                    localizationManager,
                    assetManager);
            }
            else
            {
                audioSource.PlayOneShot(sfxManager.GetPreloadedSfx(SfxList.FAILURE_SHORT));
                Debug.Log("### Incorrect!");
                animationText.GetComponent<LocalizableText>().Setup(
                    "%s1",
                    "UI_INCORRECT",
                    localizationManager,
                    assetManager);
                animationText.color = new Color32(255, 0, 0, 255);

                string[] labelIds = new string[] { "UI_INCORRECT", "UI_TRY_AGAIN" };

                messageLabel.GetComponent<LocalizableText>().Setup(
                    "<color=#FF0000FF>%s1 <color=\"black\">%s2",
                    labelIds,
                    localizationManager,
                    assetManager);

                // Trivia misses add triviaIncorrect and other types add guessIncorrect. The
                // message label is moved to a different height for each type.
                if (_currentQuizType == QuizType.TRIVIA)
                {
                    quizQuestion.fameRewardDeductions += Game.instance.globalConfig.triviaIncorrect;
                    messageLabel.transform.localPosition = new Vector3(
                        messageLabel.transform.localPosition.x,
                        -200,
                        messageLabel.transform.localPosition.z);
                }
                else
                {
                    quizQuestion.fameRewardDeductions += Game.instance.globalConfig.guessIncorrect;
                    messageLabel.transform.localPosition = new Vector3(
                        messageLabel.transform.localPosition.x,
                        -175,
                        messageLabel.transform.localPosition.z);
                }

                messageSection.SetActive(true);

                TutorialManager tutorialManager = Game.GetComponent<TutorialManager>();

                // The first wrong answer starts the QUESTION_WRONG tutorial and shows the arrow.
                // HandleTutorials follows up with the end step on a later scene start.
                if (!tutorialManager.HasFinishedTutorial(TutorialId.QUESTION_WRONG))
                {
                    tutorialManager.StartTutorial(TutorialId.QUESTION_WRONG);
                    tutorialArrow.SetActive(true);
                }
            }

            Debug.Log("FameRewardDeductions: " + quizQuestion.fameRewardDeductions);
            // Player and quizzes are saved after every non-repeat answer, including wrong ones, so
            // deductions and history persist.
            player = Player.Save(player);
            _quizzes.SaveQuizzes();

            // A redraw without reset. After a correct answer, the finished branch now shows the
            // solution and the reward.
            UpdateDisplayedQuiz(quizQuestion, Game.GetComponent<Player>(), false);
        }

        /// <summary>
        /// After at least five solved questions, and only once the FAME3 tutorial is finished, it
        /// tries to prompt a video ad. The counter resets only when an ad can be shown, so
        /// otherwise the next solved question tries again.
        /// </summary>
        private void HandleSolvedQuizzesAdShowing()
        {
            TutorialManager tutorialManager = Game.GetComponent<TutorialManager>();

            if (solvedQuizzesCount >= 5 && tutorialManager.HasFinishedTutorial(TutorialId.FAME3))
            {
                DebugOverlay.Log("Attempting to show ads.");
                AdsManager adsManager = Game.GetComponent<AdsManager>();
                if (adsManager.CanShowVideoAd())
                {
                    Game.GetComponent<AdsManager>().PromptVideoAd();
                    solvedQuizzesCount = 0;
                }
            }
        }

        /// <summary>
        /// Hides the arrow. Once QUESTION_WRONG is finished but QUESTION_WRONG_END is not, it shows
        /// the arrow a single time and marks the end step finished, so later visits skip it.
        /// </summary>
        private void HandleTutorials()
        {
            tutorialArrow.SetActive(false);
            TutorialManager tutorialManager = Game.GetComponent<TutorialManager>();

            if (tutorialManager.HasFinishedTutorial(TutorialId.QUESTION_WRONG)
            && !tutorialManager.HasFinishedTutorial(TutorialId.QUESTION_WRONG_END))
            {
                tutorialArrow.SetActive(true);
                tutorialManager.MarkAsFinished(TutorialId.QUESTION_WRONG_END);
            }
        }

        /// <summary>
        /// Shows the set-complete notice, with a medal sprite when the reward earns one. The medal
        /// is judged from the set's total reward. If the medal sprite fails to
        /// load, the error is logged and the notice appears without it. The quiz-set quest is
        /// updated either way.
        /// </summary>
        private void OnFinishedQuizSet(Player player, uint totalFameReward)
        {
            AssetBundleManager assetManager = Game.GetComponent<AssetBundleManager>();
            SfxManager sfxManager = Game.GetComponent<SfxManager>();
            AudioSource audioSource = Game.GetComponent<AudioSource>();

            audioSource.PlayOneShot(sfxManager.GetPreloadedSfx(SfxList.CHEER));

            // Shows the completion notification with the medal message when a medal was earned and
            // the normal message otherwise. Confirming it returns to the quiz list.
            Action<Sprite, MedalType> continueToQuizCompleteScene = (Sprite sprite, MedalType tMedalEarned) =>
            {

                string[] labelIds = null;
                if (tMedalEarned == MedalType.NONE)
                {
                    labelIds = new string[]
                    {
                        "UI_CONGRATULATIONS",
                        "UI_QUIZ_COMPLETED_MESSAGE_NORMAL",
                        "UI_OK"
                    };
                }
                else
                {
                    labelIds = new string[] {
                        "UI_CONGRATULATIONS",
                        "UI_QUIZ_COMPLETED_MESSAGE_MEDAL",
                        "UI_OK"
                    };
                }

                UnityEngine.Events.UnityAction okAction = () =>
                {
                    SwitchToQuizListScene();
                };

                NotificationScene.LocalizeThenCreateAndShow(labelIds, null, okAction,
                null, sprite, null, true);
            };

            // The set decides the medal from the summed fame reward of its finished questions.
            MedalType medalEarned = _currentQuizSet.GetMedalType(totalFameReward);

            if (medalEarned != MedalType.NONE)
            {
                // The sprite name is "medal_" plus the enum value's name in lower case, loaded
                // from "common_bundle".
                string medalSpriteName = "medal_" + medalEarned.ToString().ToLower();
                assetManager.FetchAsset<Sprite>("common_bundle", medalSpriteName, cacheAssets: false).Then(tSprite =>
                {
                    continueToQuizCompleteScene(tSprite, medalEarned);
                })
                .Catch(exception =>
                {
                    Debug.LogError("Could not get the medal sprite: " + exception);
                    continueToQuizCompleteScene(null, medalEarned);
                });
            }
            else
            {
                continueToQuizCompleteScene(null, MedalType.NONE);
            }

            // Runs right away, without waiting for the medal sprite or the notification.
            QuestManager questManager = Game.GetComponent<QuestManager>();
            questManager.HandleQuizSetQuest(_currentQuizSet);
        }

        /// <summary>
        /// The level argument is not used. The rewards scene calls HandleTutorialAfterReward
        /// through the callback passed here.
        /// </summary>
        private void ShowRewardsScene(uint currentLevel)
        {
            RewardsScene.CreateAndShow(HandleTutorialAfterReward);
        }

        /// <summary>
        /// Picks a tutorial for fame levels 2, 3, 5 and 9. Other levels start none. Level 3 also
        /// passes a callback that switches to the base scene.
        /// </summary>
        private void HandleTutorialAfterReward()
        {
            Player player = Game.GetComponent<Player>();
            uint currentFameLevel = player.currentFameLevel;
            TutorialManager tutorialManager = Game.GetComponent<TutorialManager>();

            string tutorialId = null;
            UnityEngine.Events.UnityAction callback = null;
            switch (currentFameLevel)
            {
                case 2:
                    tutorialId = TutorialId.FAME2;
                    break;
                case 3:
                    tutorialId = TutorialId.FAME3;
                    callback = () =>
                    {
                        SceneSwitcher.SwitchToBaseScene(null, true);
                    };
                    break;
                case 5:
                    tutorialId = TutorialId.FAME5;
                    break;
                case 9:
                    tutorialId = TutorialId.FAME9;
                    break;
            }

            if(tutorialId != null)
            {
                tutorialManager.StartTutorial(tutorialId, callback);
            }
        }

        private void SwitchToBaseScene()
        {
            AssetBundleManager assetManager = Game.GetComponent<AssetBundleManager>();
            assetManager.UnloadAssetBundle(BundleType.QUIZ_SCENE_BUNDLE, true);
            assetManager.UnloadAssetBundle(BundleType.CHEF_ICONS_BUNDLE, true);
            SceneSwitcher.SwitchToBaseScene(null, true);
        }

        /// <summary>
        /// Unloads the quiz scene and chef icon bundles before loading the quiz list.
        /// </summary>
        private void SwitchToQuizListScene()
        {
            AssetBundleManager assetManager = Game.GetComponent<AssetBundleManager>();
            assetManager.UnloadAssetBundle(BundleType.QUIZ_SCENE_BUNDLE, true);
            assetManager.UnloadAssetBundle(BundleType.CHEF_ICONS_BUNDLE, true);
            SceneSwitcher.SwitchToQuizListScene();
        }

        /// <summary>
        /// Hides the hint panel without refreshing it.
        /// </summary>
        public void CloseHintContainer()
        {
            hintContainer.SetActive(false);
        }

        /// <summary>
        /// Undoes the subscriptions made in Start: swipe, submit and level-up. The level-up handler
        /// is removed only when a Player component can still be found.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            ScreenSwipeDetector screenSwipeDetector = gameObject.GetComponent<ScreenSwipeDetector>();
            screenSwipeDetector.onSwipedHorizontally -= OnSwipedHorizontally;
            answerInputField.onSubmit.RemoveAllListeners();

            Player player = Game.GetComponent<Player>();
            if(player != null)
            {
                player.onLeveledUp -= ShowRewardsScene;
            }
        }
    }
}
