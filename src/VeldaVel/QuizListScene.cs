/*
 * Loads quiz-set records from an asset bundle, localizes their category and name fields, and
 * prefetches sprites for the ingredients and chef unlocked at the player's current fame level. It
 * then fills a scroll list with one container per visible quiz set. Start drives this as a single
 * promise chain: each step returns a promise that gates the next, and any rejection falls through
 * to one Catch that logs it. UpdateShownQuizSets reuses containers by their numbered names, so
 * switching between the available and completed filters rewrites the same objects instead of
 * creating new ones.
 */
using System;
using System.Collections.Generic;
using RSG;
using TMPro;
using UnityEngine;
using Wellador;
using Debug = Wellador.Debug;

namespace VeldaVel
{
    public class QuizListScene : SceneComponent
    {
        public GameObject topUICanvas;
        public Transform scrollContentContainer;
        public GameObject quizSetContainerPrefab;
        public TMP_Text availableButtonText;
        public TMP_Text completedButtonText;

        /// <summary>
        /// Filled by the first promise step in Start; its records are localized into _quizSetList.
        /// </summary>
        private JsonRecord<QuizSet> _quizListJsonRecord;
        /// <summary>
        /// Starts empty, so a call to UpdateShownQuizSets before loading finishes shows no sets and
        /// hides any existing containers.
        /// </summary>
        private List<QuizSet> _quizSetList;

        /// <summary>
        /// Takes no parameters; the scene builds everything from Player and Game state in Start.
        /// </summary>
        public override void ReceiveSceneParameters(SceneParameters sceneParameters)
        {
        }

        void Start()
        {
            Debug.Log("Quiz List Scene started.");

            // Checks that each inspector reference listed by name is assigned before the promise
            // chain uses it.
            MiscUtils.AssertIfNullFields(this, new string[]
                {"topUICanvas", "scrollContentContainer", "quizSetContainerPrefab", "availableButtonText", "completedButtonText"});

            _quizListJsonRecord = new JsonRecord<QuizSet>();
            _quizSetList = new List<QuizSet>();

            // The lambdas below capture these values, so the fame level is read once in Start. A
            // later fame change does not alter which rewards are prefetched until Start runs
            // again.
            Player player = Game.GetComponent<Player>();
            JsonRecord<FameLevel> fameLevelJsonRecord = Game.instance.fameLevelRecords;
            FameLevel currentFameLevel = FameLevel.GetFameLevel(fameLevelJsonRecord, player.currentFameLevel);
            AssetBundleManager assetManager = Game.GetComponent<AssetBundleManager>();

            _quizListJsonRecord.LoadAllRecordsFromFile(BundleType.QUIZ_LIST_BUNDLE, "quiz", assetManager, false)
                .Then(() =>
                {
                    // A key with no matching record logs an error and is skipped, so the list can
                    // be shorter than the key count.
                    string[] keys = _quizListJsonRecord.GetLoadedRecordKeys();

                    var quizSetList = new List<QuizSet>();
                    foreach (string key in keys)
                    {
                        SafetyNet.Option<QuizSet> quizSetOption = _quizListJsonRecord.GetRecordById(key);
                        quizSetOption.Match(
                            tQuizSet => { quizSetList.Add(tQuizSet); },
                            () => { Debug.LogError("Error loading quiz sets"); }
                        );
                    }

                    // Only these two fields of each QuizSet are localized for the current
                    // language.
                    string[] localizationKeys = new[] {"category", "quizName"};
                    LocalizationManager localizationManager = Game.GetComponent<LocalizationManager>();

                    return LocalizationManager.LocalizeDataObjects(
                        quizSetList.ToArray(), localizationKeys, assetManager, localizationManager.currentLanguage
                    );
                })
                .Then(tQuizSetList =>
                {
                    // Copies the localized array into the list that UpdateShownQuizSets walks.
                    _quizSetList = new List<QuizSet>(tQuizSetList);

                    var ingredientRewardIds = new List<string>();
                    // Skips null and empty ids. For example, a fame level with two unlocked
                    // ingredients fetches two sprites, not five.
                    Action<string> tryAddIngredientRewardId = ingredientUnlocked =>
                    {
                        if (ingredientUnlocked != null && ingredientUnlocked != string.Empty)
                        {
                            ingredientRewardIds.Add(ingredientUnlocked);
                        }
                    };
                    tryAddIngredientRewardId(currentFameLevel.ingredientUnlocked1);
                    tryAddIngredientRewardId(currentFameLevel.ingredientUnlocked2);
                    tryAddIngredientRewardId(currentFameLevel.ingredientUnlocked3);
                    tryAddIngredientRewardId(currentFameLevel.ingredientUnlocked4);
                    tryAddIngredientRewardId(currentFameLevel.ingredientUnlocked5);

                    string[] ingredientBundleTags = new[] {BundleType.INGREDIENTS_BUNDLE};

                    return assetManager.FetchAssets<Sprite>(ingredientBundleTags, ingredientRewardIds.ToArray(),
                        true, true);
                })
                .Then(tIngredients =>
                {
                    // When no chef is unlocked, a promise already resolved with null keeps the
                    // chain going, so the final step still runs.
                    if (currentFameLevel.chefUnlocked != null && currentFameLevel.chefUnlocked != string.Empty)
                    {
                        return assetManager.FetchAsset<Sprite>(BundleType.CHEF_ICONS_BUNDLE,
                        "chef_" + currentFameLevel.chefUnlocked + "_portrait", true, true);
                    }
                    else
                    {
                        var chefPromise = new Promise<Sprite>();
                        chefPromise.Resolve(null);
                        return chefPromise;
                    }
                })
                .Then(tChefSprite =>
                {
                    // Runs only after all fetches complete. A rejection anywhere jumps to Catch,
                    // which does not hide the overlay.
                    Game.instance.loadingOverlay.Hide();

                    TopUI topUI = topUICanvas.GetComponent<TopUI>();
                    topUI.UpdateFameLevel(player.currentFameLevel);

                    // The list opens on the available filter, and the tutorial starts only after
                    // the list is built.
                    UpdateShownQuizSets(QuizSetFilter.AVAILABLE);
                    
                    TutorialManager tutorialManager = Game.GetComponent<TutorialManager>();
                    tutorialManager.StartTutorial(TutorialId.QUIZ_FIRST_TIME, null);
                })
                .Catch(exception => { Debug.LogError(exception); });
        }

        /// <summary>
        /// Walks _quizSetList in order and skips sets that fail the filter, using
        /// player.finishedQuizSets. Containers are named "QuizSetContainer 1", "2" and so on, in
        /// display order. An existing container with that name is reactivated; otherwise a new one
        /// is instantiated from the prefab.
        /// </summary>
        void UpdateShownQuizSets(QuizSetFilter quizSetFilter)
        {
            AssetBundleManager assetManager = Game.GetComponent<AssetBundleManager>();
            string[] keys = _quizListJsonRecord.GetLoadedRecordKeys();

            Player player = Game.GetComponent<Player>();
            int containerNr = 1;

            foreach (QuizSet quizSet in _quizSetList)
            {
                if (quizSetFilter == QuizSetFilter.AVAILABLE)
                {
                    if (player.finishedQuizSets.Contains(quizSet.id))
                    {
                        continue;
                    }
                }
                if (quizSetFilter == QuizSetFilter.COMPLETED)
                {
                    if (!player.finishedQuizSets.Contains(quizSet.id))
                    {
                        continue;
                    }
                }

                // Stops at the first set that passes the filter but whose pointsUnlock exceeds the
                // player's fame count, so no later set is shown even if its threshold is lower.
                // Example: with fame 250 and sets needing 100, 300 and 200, only the first set
                // appears.
                if (player.currentFameCount < quizSet.pointsUnlock)
                {
                    break;
                }

                string containerName = "QuizSetContainer " + containerNr;
                containerNr++;
                GameObject quizSetContainerObject = null;
                Transform quizSetContainerTransform = scrollContentContainer.Find(containerName);
                if (quizSetContainerTransform != null)
                {
                    quizSetContainerObject = quizSetContainerTransform.gameObject;
                    quizSetContainerObject.SetActive(true);
                }
                else
                {
                    quizSetContainerObject = Instantiate(quizSetContainerPrefab);
                    quizSetContainerObject.name = containerName;
                    quizSetContainerObject.transform.SetParent(scrollContentContainer);
                    // Resets the scale after parenting, because SetParent keeps the world
                    // transform and can change the local scale under a scaled parent.
                    quizSetContainerObject.transform.localScale = new Vector3(1, 1, 1);
                }

                var quizSetContainer = quizSetContainerObject.GetComponent<QuizSetContainer>();
                // Containers shown under the completed filter are set up as finished; available
                // ones are set up as not finished.
                bool isQuizFinished = false;
                if (quizSetFilter == QuizSetFilter.COMPLETED)
                {
                    isQuizFinished = true;
                }
                quizSetContainer.Setup(quizSet, player, assetManager, isQuizFinished);
            }

            // containerNr now names the first unused slot, so containers left over from a longer
            // earlier listing are hidden until a name is missing. Example: five shown before and
            // three now, so containers 4 and 5 are deactivated and the search stops at 6. The loop
            // checks at most 100 names.
            for (int s = 0; s < 100; s++)
            {
                string containerName = "QuizSetContainer " + containerNr;
                containerNr++;
                Transform quizSetContainerTransform = scrollContentContainer.Find(containerName);
                if (quizSetContainerTransform == null)
                {
                    break;
                }

                quizSetContainerTransform.gameObject.SetActive(false);
            }
        }

        public void ShowAvailableQuizSets()
        {
            UpdateShownQuizSets(QuizSetFilter.AVAILABLE);
        }

        public void ShowCompletedQuizSets()
        {
            UpdateShownQuizSets(QuizSetFilter.COMPLETED);
        }

        /// <summary>
        /// Does nothing until the FAME2 tutorial is finished, so this button cannot leave the scene
        /// before then.
        /// </summary>
        public void SwitchToBaseScene()
        {
            TutorialManager tutorialManager = Game.GetComponent<TutorialManager>();
            bool hasFinishedFame2Tutorial = tutorialManager.HasFinishedTutorial(TutorialId.FAME2);

            if (!hasFinishedFame2Tutorial)
            {
                return;
            }

            SceneSwitcher.SwitchToBaseScene(null, true);
        }

        /// <summary>
        /// Uses the same FAME2 tutorial gate as SwitchToBaseScene.
        /// </summary>
        public void SwitchToMainScene()
        {
            TutorialManager tutorialManager = Game.GetComponent<TutorialManager>();
            bool hasFinishedFame2Tutorial = tutorialManager.HasFinishedTutorial(TutorialId.FAME2);
            if (!hasFinishedFame2Tutorial)
            {
                return;
            }

            SceneSwitcher.SwitchToMainScene();
        }

        /// <summary>
        /// Adds one gem and saves the player right away.
        /// </summary>
        public void GainGem()
        {
            var player = Game.GetComponent<Player>();
            player.currentGemCount++;
            Player.Save(player);
        }

        /// <summary>
        /// Adds 100 fame and saves. The list reflects the change only on the next
        /// UpdateShownQuizSets call, and the prefetched rewards only when Start runs again.
        /// </summary>
        public void GainFame()
        {
            var player = Game.GetComponent<Player>();
            player.currentFameCount += 100;
            Player.Save(player);
        }
    }
}
