/*
 * Builds the home base scene. Start runs one promise chain that loads these in order: the theme
 * background, the furniture sprites, a random sample of recipe and ingredient sprites, any JSON
 * records not yet loaded, chef skeletons, postcard sprites and music. It then lays out furniture
 * and chefs and runs the tutorial and daily-login follow-ups. Postcards whose time has passed are
 * gathered into a shared list that drives the mailbox icon and the mail sequence in OpenMailScene.
 * A PromiseTimer ticked from Update schedules the delayed steps, such as turning chef clicks back
 * on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wellador;
using UnityEngine.UI;
using RSG;
using UnityEngine.Events;
using TMPro;
using Spine.Unity;
using Debug = Wellador.Debug;

namespace VeldaVel
{
    public class BaseScene : SceneComponent
    {
        /// <summary>
        /// One container per theme; SetupScene deactivates every entry whose name differs from the
        /// active theme's container name.
        /// </summary>
        public GameObject[] objectContainerList;
        public GameObject dropUpContainer;
        public SpriteRenderer backgroundRenderer;
        public TMP_Text chefCountLabel;
        public TMP_Text recipeCountLabel;
        public TMP_Text ingredientCountLabel;
        public MailboxIcon mailboxIcon;
        public GameObject tutorialArrow;
        public HelpOverlayButton helpOverlayButton;

        /// <summary>
        /// Found by name in SetupScene; holds the BaseObject children and the "departure_area"
        /// child used for the departing chef.
        /// </summary>
        private GameObject _objectsContainer;
        /// <summary>
        /// Holds skeletons for every available chef plus the departing chef, if any;
        /// GetSkeletonDataFor searches it by name.
        /// </summary>
        private SkeletonDataAsset[] _skeletonDataArray;
        private Sprite[] _baseObjectSprites;
        /// <summary>
        /// Keyed by sprite name and set only when postcards arrived; OpenMailScene reads the
        /// "france_paris", "border_normal" and "border_gold" entries from it.
        /// </summary>
        private Dictionary<string, Sprite> _postcardSprites;
        /// <summary>
        /// Recipe and ingredient sprites are taken from the front and removed as SetupScene hands
        /// them out, so each sprite is shown at most once.
        /// </summary>
        private List<Sprite> _recipeSprites;
        private List<Sprite> _ingredientSprites;
        /// <summary>
        /// Mirrors whether dropUpContainer is active, so OnDropUpContainerClicked can toggle it.
        /// </summary>
        private bool _isDropUpContainerShown;
        /// <summary>
        /// Unopened postcards plus newly arrived ones, with no repeated id and sender among the new
        /// ones. It is set to null once the mail sequence ends, which makes OpenMailScene return
        /// early after that.
        /// </summary>
        private List<PlayerPostcard> _arrivedPostcards;
        /// <summary>
        /// Set by OnLeveledUp only while OpenMailScene is subscribed, and read when the sequence
        /// ends.
        /// </summary>
        private bool _hasLeveledUpDuringSequence = false;

        // Bool variables to check on resume.
        private static bool _hasBeenSetup = false;

        /// <summary>
        /// Advances only through Update, so its WaitFor delays count time while this component is
        /// updating.
        /// </summary>
        private PromiseTimer _promiseTimer;
        /// <summary>
        /// Chef id taken from the scene parameters; SetupScene places and fades this chef at the
        /// departure area when it is not null.
        /// </summary>
        private string _departingChef;
        /// <summary>
        /// Filled at the end of SetupScene and walked by the enable and disable click helpers; it
        /// is null until then.
        /// </summary>
        private List<CharacterPosition> _characterPositions;
        public List<CharacterPosition> characterPositions {
            get { return _characterPositions; }
        }

        /// <summary>
        /// Reads the "departingChef" parameter before Start runs, so the chain can fetch that
        /// chef's skeleton.
        /// </summary>
        public override void ReceiveSceneParameters(SceneParameters sceneParameters)
        {
            _departingChef = GetSceneParameter<string>("departingChef", sceneParameters, true);
        }

        // Use this for initialization.
        void Start()
        {
            string[] fieldNames = { "objectContainerList", "backgroundRenderer", "dropUpContainer", "chefCountLabel", "recipeCountLabel", "ingredientCountLabel", "mailboxIcon", "tutorialArrow", "helpOverlayButton" };
            // Checks that every serialized reference named above was assigned before any of them
            // is used.
            MiscUtils.AssertIfNullFields(this, fieldNames);

            // Starts hidden to match _isDropUpContainerShown being false.
            dropUpContainer.SetActive(false);

            // Created before the async chain, because SetupScene schedules delays on it.
            _promiseTimer = new PromiseTimer();

            var player = Game.GetComponent<Player>();

            // Get the unopened postcards.
            _arrivedPostcards = new List<PlayerPostcard>();
            // Seeds the list with postcards still unopened from earlier visits, so the mailbox
            // shows full again; HandleArrivingPostcards later appends new ones.
            var postcards = player.GetUnopenedPostcards();
            if (postcards.Length > 0)
            {
                foreach (var p in postcards)
                {
                    _arrivedPostcards.Add(p);
                }
            }

            // "floor" is always passed to SetupScene as an object id, but the loop below requests
            // no sprite for it.
            var availableObjects = new List<string> { "floor" };
            foreach (var furniture in player.purchasedFurnitures)
            {
                // Keeps only furniture of the active theme and skips repeated names.
                if (furniture.theme == player.currentActiveTheme && !availableObjects.Contains(furniture.name))
                {
                    availableObjects.Add(furniture.name);
                }
            }
            var objectAssetIds = new List<string>();

            for (int i = 0; i < availableObjects.Count; i++)
            {
                var objectId = availableObjects[i];
                if (objectId == "floor")
                {
                    continue;
                }

                // Asset name is "collectible_" + theme + "_" + object id; GetBaseObjectSpriteFor
                // matches sprites by this same name.
                objectAssetIds.Add("collectible_" + player.currentActiveTheme + "_" + objectId);
            }

            // Assigned inside a later step of the chain and read by the final step through the
            // closure.
            string[] availableChefs = null;

            var assetManager = Game.GetComponent<AssetBundleManager>();

            // Each Then runs only after the previous promise resolves. A failure anywhere jumps to
            // the Catch at the end, so the scene is not laid out and only the loading overlay is
            // hidden.
            assetManager.FetchAsset<Sprite>("base_" + player.currentActiveTheme + "_bundle", "collectible_" + player.currentActiveTheme + "_bg")
                .Then(bgSprite =>
            {
                backgroundRenderer.sprite = bgSprite;
                return assetManager.FetchAssets<Sprite>("base_" + player.currentActiveTheme + "_bundle", objectAssetIds.ToArray());
            }).Then(baseObjectSprites =>
            {
                _baseObjectSprites = baseObjectSprites;

                var recipeIds = new List<string>();
                var playerRecipeIds = player.unlockedRecipes.ToArray();
                // Shuffles a copy so the player's own list keeps its order. The check runs before
                // each add, so at most 16 ids are taken: with 40 unlocked recipes, 16 random ones
                // are loaded.
                if (playerRecipeIds.Length > 0)
                {
                    var clone = (string[]) playerRecipeIds.Clone();
                    MiscUtils.ShuffleArray(clone);
                    foreach (var id in clone)
                    {
                        if (recipeIds.Count > 15)
                        {
                            break;
                        }
                        recipeIds.Add(id);
                    }
                }

                // The returned sprites become the pool that SetupScene places on recipe positions.
                return assetManager.FetchAssets<Sprite>(new[] { BundleType.RECIPES_BUNDLE }, recipeIds.ToArray());
            }).Then(recipeSprites =>
            {
                _recipeSprites = new List<Sprite>(recipeSprites);

                var ingredientIds = new List<string>();
                var playerIngredientIds = player.unlockedIngredients.ToArray();
                if (playerIngredientIds.Length > 0)
                {
                    // Same sampling as recipes: a shuffled copy, capped at 16 ids.
                    var clone = (string[]) playerIngredientIds.Clone();
                    MiscUtils.ShuffleArray(clone);
                    foreach (var id in clone)
                    {
                        if (ingredientIds.Count > 15)
                        {
                            break;
                        }
                        ingredientIds.Add(id);
                    }
                }

                return assetManager.FetchAssets<Sprite>(new[] { BundleType.INGREDIENTS_BUNDLE }, ingredientIds.ToArray());
            }).Then(ingredientSprites =>
            {
                _ingredientSprites = new List<Sprite>(ingredientSprites);

                // Loads ingredient records only once per game. Otherwise it returns an already
                // resolved promise, so the chain continues the same way.
                if (Game.instance.ingredientJsonRecords == null)
                {
                    return Game.instance.LoadIngredientRecord();
                }

                var promise = new Promise();
                promise.Resolve();
                return promise;
            }).Then(() =>
            {
                // Same load-once pattern for recipe records, which UpdateRecipeCountLabel needs.
                if (Game.instance.recipeJsonRecords == null)
                {
                    return Game.instance.LoadRecipeRecord();
                }

                var promise = new Promise();
                promise.Resolve();
                return promise;
            }).Then(() =>
            {
                // Postcard records must be present before HandleArrivingPostcards, which passes
                // them to GetPlayerPostcard.
                if (Game.instance.postcardJsonRecords == null)
                {
                    return Game.instance.LoadPostcardRecord();
                }

                var promise = new Promise();
                promise.Resolve();
                return promise;
            }).Then(() =>
            {
                // Runs before ClearArrivedChefs, so a chef whose postcard and arrival times have
                // both passed still delivers the postcard before being removed from
                // travelingChefs.
                HandleArrivingPostcards();

                // Clear all arrived chefs so they'll no longer be shown at the base.
                ClearArrivedChefs();

                // Read after clearing arrived chefs and shuffled, so chefs fill positions in
                // random order.
                availableChefs = player.GetAvailableChefs();
                MiscUtils.ShuffleArray(availableChefs);

                var chefSkeletonDataIds = new List<string>();
                for (int i = 0; i < availableChefs.Length; i++)
                {
                    chefSkeletonDataIds.Add(SkinManager.GetSkeletonDataIdForChef(availableChefs[i]));
                }

                // The departing chef needs a skeleton too, because SetupScene places it at the
                // departure area.
                if(_departingChef != null)
                {
                    chefSkeletonDataIds.Add(SkinManager.GetSkeletonDataIdForChef(_departingChef));
                }

                return assetManager.FetchAssets<SkeletonDataAsset>(BundleType.CHEF_SPINE_BUNDLE, chefSkeletonDataIds.ToArray());
            }).Then((tSkeletonDataArray) =>
            {
                _skeletonDataArray = tSkeletonDataArray;

                // Postcard sprites are requested only when something arrived, along with the
                // fallback card and both border sprites. Otherwise the step resolves to null and
                // _postcardSprites stays unset.
                if (_arrivedPostcards != null && _arrivedPostcards.Count > 0)
                {
                    var postcardSpriteIds = new List<string> {"france_paris", "border_normal", "border_gold"};
                    foreach (var playerPostcard in _arrivedPostcards)
                    {
                        postcardSpriteIds.Add(playerPostcard.id);
                    }

                    return assetManager.FetchAssets<Sprite>(BundleType.POSTCARDS_BUNDLE, postcardSpriteIds.ToArray(), false, false);
                }

                var promise = new Promise<Sprite[]>();
                promise.Resolve(null);
                return promise;

            }).Then(sprites =>
            {
                if (sprites != null)
                {
                    _postcardSprites = MiscUtils.CreateSpriteDictionary(sprites);
                }

                return Game.GetComponent<BGMManager>().LoadAudioClips();
            }).Then(() =>
            {
                var bgmManager = Game.GetComponent<BGMManager>();
                // Leaves music that is already playing alone; it starts the next track only when
                // nothing is playing.
                if (bgmManager.currentlyPlaying == null)
                {
                    bgmManager.PlayNextBgm();
                }

                // Labels show "unlocked / total", for example "12 / 40".
                chefCountLabel.text = player.unlockedChefs.Count + " / " + Game.instance.chefRecords.GetRecordsCount();
                ingredientCountLabel.text = player.unlockedIngredients.Count + " / " + Game.instance.ingredientJsonRecords.GetRecordsCount();
                UpdateRecipeCountLabel();

                // Check if the data have been initialized. If so, it's fine to setup the scene. The only time when
                // this may not be the case is if the scene is loaded after another scene is pushed on top to clear the
                // background.
                if (availableChefs != null && availableObjects != null)
                {
                    SetupScene(availableChefs, availableObjects.ToArray());
                }

                // The hint is generated after the scene is laid out; then the tutorial and
                // daily-login checks run.
                gameObject.GetComponent<BaseHintManager>().GenerateHint();
                HandleAfterSetup();
            }).Catch(exception =>
            {
                // Any load failure ends here; the loading overlay is still hidden, so the player
                // is not stuck behind it.
                Debug.LogError("Cannot load. " + exception);
                Game.instance.loadingOverlay.Hide();
            });
        }

        /// <summary>
        /// Feeds frame time into the timer; without this, scheduled callbacks such as
        /// EnableCharacterClicking would never fire.
        /// </summary>
        private void Update()
        {
            if (_promiseTimer != null)
            {
                _promiseTimer.Update(Time.deltaTime);
            }
        }

        /// <summary>
        /// The START tutorial takes priority over everything else. The FAME3 arrow appears once
        /// because FAME3_END is marked right away. The daily login and quest redirect happen at
        /// most once per app run, because _hasBeenSetup is static and survives scene reloads.
        /// </summary>
        private void HandleAfterSetup()
        {
            // Doing this in all cases is safer than relying on the game state being restored.
            tutorialArrow.SetActive(false);

            var tutorialManager = Game.GetComponent<TutorialManager>();
            if (!tutorialManager.HasFinishedTutorial(TutorialId.START))
            {
                tutorialManager.StartTutorial(TutorialId.START, delegate
                {
                    SceneSwitcher.SwitchToQuizListScene();
                });

                // Currently if the tutorial is showing, just don't show any hint for the tutorial. This would cause
                // issues if the user chose not to continue the tutorial and went back to the main scene.
                return;
            }

            if (tutorialManager.HasFinishedTutorial(TutorialId.FAME3) && !tutorialManager.HasFinishedTutorial(TutorialId.FAME3_END))
            {
                tutorialArrow.SetActive(true);
                tutorialManager.MarkAsFinished(TutorialId.FAME3_END);
            }

            // Show the daily login once after the app is opened, if it can be shown.
            if (!_hasBeenSetup)
            {
                // Both branches end in the quests scene. When the daily login shows, the flag is
                // set only after it closes.
                if (DailyLoginManager.CanShowDailyLogin())
                {
                    DailyLoginManager.ShowDailyLogin(delegate
                    {
                        SceneSwitcher.SwitchToQuestsScene();
                        _hasBeenSetup = true;
                    });
                }
                else
                {
                    SceneSwitcher.SwitchToQuestsScene();
                    _hasBeenSetup = true;
                }
            }
        }

        /// <summary>
        /// Recounts unlocked recipes against the record total. It is called at load, when the
        /// drop-up opens, and as the callback handed to the invention scene.
        /// </summary>
        private void UpdateRecipeCountLabel()
        {
            var player = Game.GetComponent<Player>();
            recipeCountLabel.text = player.unlockedRecipes.Count + " / " + Game.instance.recipeJsonRecords.GetRecordsCount();
        }

        /// <summary>
        /// Lays out the active theme's objects, fills their item spots with the sampled sprites,
        /// seats chefs by position priority, then updates the mailbox and the departure area.
        /// </summary>
        private void SetupScene(string[] availableChefs, string[] availableObjectIds)
        {
            var frontCanvasObject = GameObject.Find("FrontCanvas");
            if (frontCanvasObject != null)
            {
                Destroy(frontCanvasObject);
            }

            Game.instance.loadingOverlay.Hide();

            var objectPositions = new List<ObjectPosition>();
            var characterPositions = new List<CharacterPosition>();

            // Shuffling the ids varies the order of object positions, and so which sprite lands
            // where.
            MiscUtils.ShuffleArray(availableObjectIds);

            var player = Game.GetComponent<Player>();
            // Container name is the theme after CapitalizeFirstLetters with "ObjectsContainer"
            // appended; the matching container must exist in the scene, because its result is used
            // without a null check.
            var objectContainerName = MiscUtils.CapitalizeFirstLetters(player.currentActiveTheme) + "ObjectsContainer";
            _objectsContainer = GameObject.Find(objectContainerName);
            foreach (var objectContainer in objectContainerList)
            {
                if (objectContainer.name != objectContainerName)
                {
                    objectContainer.SetActive(false);
                }
            }

            var availableObjectIdList = new List<string>(availableObjectIds);
            var baseObjects = _objectsContainer.gameObject.GetComponentsInChildren<BaseObject>();
            MiscUtils.ShuffleArray(baseObjects);
            var priorityCharacterPositions = new List<CharacterPosition>();
            // Character positions end up in three groups: priority spots on listed objects first,
            // then other spots on listed objects (each inserted at the front), then spots on
            // objects not in the list.
            foreach (var baseObject in baseObjects)
            {
                foreach (var characterPosition in baseObject.characterPositions)
                {
                    if (availableObjectIdList.Contains(baseObject.name))
                    {
                        if (characterPosition.isPlacementPriority)
                        {
                            priorityCharacterPositions.Add(characterPosition);
                        }
                        else
                        {
                            // Putting this at the start further promotes the diversity.
                            characterPositions.Insert(0, characterPosition);
                        }
                    }
                    else
                    {
                        // Objects that were purchased have to be shown. So, this has low priority.
                        characterPositions.Add(characterPosition);
                    }
                }
            }
            // Joins the groups so the priority spots are offered to chefs first.
            characterPositions = new List<CharacterPosition>(priorityCharacterPositions.ToArray().Concat(characterPositions));

            foreach (var objectId in availableObjectIds)
            {
                // Objects are looked up as direct children by id; an id without a matching child
                // is logged and skipped.
                var objectTransform = _objectsContainer.transform.Find(objectId);
                if (objectTransform == null)
                {
                    Debug.LogWarning("Could not get the object " + objectId);
                    continue;
                }

                var baseObject = objectTransform.GetComponent<BaseObject>();
                baseObject.Setup(GetBaseObjectSpriteFor(objectId));
                baseObject.gameObject.SetActive(true);

                // Priority item spots are inserted at the front, so they receive sprites before
                // the others.
                foreach (var objectPosition in baseObject.objectPositions)
                {
                    if (objectPosition.isPlacementPriority)
                    {
                        objectPositions.Insert(0, objectPosition);
                    }
                    else
                    {
                        objectPositions.Add(objectPosition);
                    }
                }
            }

            // Each spot takes the next unused sprite of its type. The loop ends as soon as either
            // pool empties, so any later spots stay empty even if the other pool still has
            // sprites.
            foreach (var objectPosition in objectPositions)
            {
                var objectPositionType = objectPosition.objectPositionType;
                if (objectPositionType == ObjectPositionType.EITHER)
                {
                    // Random.Range with integer bounds excludes the upper bound, so this is a coin
                    // flip between 0 and 1.
                    if (UnityEngine.Random.Range(0, 2) == 0)
                    {
                        objectPositionType = ObjectPositionType.RECIPE;
                    }
                    else
                    {
                        objectPositionType = ObjectPositionType.INGREDIENT;
                    }
                }

                if (_recipeSprites.Count > 0 && objectPositionType == ObjectPositionType.RECIPE)
                {
                    var recipeSprite = _recipeSprites[0];
                    objectPosition.AssignSprite(recipeSprite);

                    _recipeSprites.Remove(recipeSprite);

                    if (_recipeSprites.Count <= 0)
                    {
                        break;
                    }
                }

                if (_ingredientSprites.Count > 0 && objectPositionType == ObjectPositionType.INGREDIENT)
                {
                    var ingredientSprite = _ingredientSprites[0];
                    objectPosition.AssignSprite(ingredientSprite);

                    _ingredientSprites.Remove(ingredientSprite);

                    if (_ingredientSprites.Count <= 0)
                    {
                        break;
                    }
                }
            }

            // i moves to the next chef only after a placement succeeds. If a spot rejects the
            // current chef, that chef is offered the next spot. Chefs still waiting when the spots
            // run out are not shown.
            var i = 0;
            foreach (var characterPosition in characterPositions)
            {
                // Stop if all of the chefs have been assigned.
                if (i >= availableChefs.Length)
                {
                    break;
                }

                var chefId = availableChefs[i];
                if (!characterPosition.CanAssignChef(chefId))
                {
                    continue;
                }

                characterPosition.AssignChef(chefId, GetSkeletonDataFor(chefId), this, true);
                i++;
            }

            _characterPositions = characterPositions;
            // Chef taps are turned on only after half a second.
            _promiseTimer.WaitFor(0.5f).Then(delegate
            {
                EnableCharacterClicking();
            });

            // Update the mailbox's visual.
            if (_arrivedPostcards.Count > 0)
            {
                // A full mailbox and the medal sound signal postcards waiting to be opened.
                mailboxIcon.SetToFull();

                var sfxManager = Game.GetComponent<SfxManager>();
                var audioSource = Game.GetComponent<AudioSource>();

                audioSource.PlayOneShot(sfxManager.GetPreloadedSfx(SfxList.MEDAL));
            }

            // Get the departure area.
            var departureArea = _objectsContainer.transform.Find("departure_area");
            // "departure_area" must exist in the active container, because its result is used
            // without a null check.
            var luggageFader = departureArea.GetComponentInChildren<SpriteRendererFader>();

            // If the chef is departing, hide their presence from the character position and show in inside the luggage.
            if (_departingChef != null)
            {
                // Add the chef.
                var characterPosition = departureArea.GetComponentInChildren<CharacterPosition>();
                characterPosition.AssignChef(_departingChef, GetSkeletonDataFor(_departingChef), this, false);

                // Then start the "departure sequence" after some time. After a couple of seconds, make the chef disappear
                // into their luggage.
                _promiseTimer.WaitFor(3).Then(delegate
                {
                    var chefFader = departureArea.GetComponentInChildren<Wellador.SkeletonAnimationFader>();
                    chefFader.FadeTo(1, 0, 0.75f);

                    if (luggageFader != null)
                    {
                        luggageFader.FadeTo(1, 0, 0.75f);
                    }
                });
            }
            else if (luggageFader != null)
            {
                // With no chef departing, the luggage is hidden.
                luggageFader.gameObject.SetActive(false);
            }
        }

        private void EnableCharacterClicking()
        {
            foreach (var characterPosition in _characterPositions)
            {
                characterPosition.enableClicking();
            }
        }

        private void DisableCharacterClicking()
        {
            foreach (var characterPosition in _characterPositions)
            {
                characterPosition.disableClicking();
            }
        }

        /// <summary>
        /// Removes every chef whose trip has ended from the traveling chefs.
        /// </summary>
        private void ClearArrivedChefs()
        {
            // Collects the chefs first and removes them afterwards, because removing from a List
            // during its foreach throws. It saves only when something was removed.
            var player = Game.GetComponent<Player>();
            var clearedChefs = new List<TravelingChef>();
            foreach (var chef in player.travelingChefs)
            {
                if (chef.GetArrivalRemainingTime() <= 0)
                {
                    clearedChefs.Add(chef);
                }
            }

            if (clearedChefs.Count > 0)
            {
                foreach (var travelingChef in clearedChefs)
                {
                    player.travelingChefs.Remove(travelingChef);
                }

                Player.Save(player);
            }
        }

        /// <summary>
        /// First pass: turns each traveling chef's postcard whose time has passed into an arrived
        /// postcard, once per chef. Second pass: adds each arrived card to the player's collection
        /// or marks the owned copy unread, then saves.
        /// </summary>
        private void HandleArrivingPostcards()
        {
            var player = Game.GetComponent<Player>();
            foreach (var travelingChef in player.travelingChefs)
            {
                if (travelingChef.isPostcardReceived)
                {
                    continue;
                }

                // If the postcard of a traveling chef has arrived, mark their postcard as received. Then, make it so
                // the user can open their postcard.
                if (travelingChef.GetPostcardRemainingTime() <= 0)
                {
                    var playerPostcard = travelingChef.GetPlayerPostcard(Game.instance.postcardJsonRecords);

                    // The same postcard could have been sent more than once to the user. In this case, just ignore the
                    // duplicate postcard.
                    if (!_arrivedPostcards.Exists(p => p.id == playerPostcard.id && p.sender == playerPostcard.sender))
                    {
                        _arrivedPostcards.Add(playerPostcard);
                    }

                    // The flag keeps the same chef's postcard from being delivered again on later
                    // loads.
                    travelingChef.isPostcardReceived = true;
                }
            }

            // Returning here also skips the save, since nothing changed.
            if (_arrivedPostcards == null || _arrivedPostcards.Count <= 0)
            {
                return;
            }

            foreach (var playerPostcard in _arrivedPostcards)
            {
                // Retrieve the player postcard to check if the user already have the same postcard. If so, just mark
                // them as unread. Otherwise, add the postcard. No need to check for duplicated as the module handles
                // that.
                var ownedPlayerPostcard = player.GetPostcard(playerPostcard.id, playerPostcard.sender);
                if (ownedPlayerPostcard == null)
                {
                    player.AddPostcard(playerPostcard);
                }
                else
                {
                    ownedPlayerPostcard.isOpened = false;
                }

                DebugOverlay.Log("Postcard " + playerPostcard.id + " has arrived.", true);
            }

            Player.Save(player);
        }

        /// <summary>
        /// Linear search using the same id mapping the chain used to fetch. Returns null when the
        /// chef's skeleton was not loaded.
        /// </summary>
        private SkeletonDataAsset GetSkeletonDataFor(string chefId)
        {
            foreach (var skeletonData in _skeletonDataArray)
            {
                if (skeletonData.name == SkinManager.GetSkeletonDataIdForChef(chefId))
                {
                    return skeletonData;
                }
            }

            return null;
        }

        /// <summary>
        /// Matches the "collectible_&lt;theme&gt;_&lt;id&gt;" name built in Start. Returns null
        /// when no sprite has that name, as for "floor".
        /// </summary>
        private Sprite GetBaseObjectSpriteFor(string objectId)
        {
            var player = Game.GetComponent<Player>();
            foreach (var sprite in _baseObjectSprites)
            {
                if (sprite.name == "collectible_" + player.currentActiveTheme + "_" + objectId)
                {
                    return sprite;
                }
            }

            return null;
        }

        public void OpenInventionScene()
        {
            tutorialArrow.SetActive(false);
            // Passes UpdateRecipeCountLabel to the invention scene, so the recipe count can be
            // refreshed after inventing.
            SceneSwitcher.SwitchToInventionScene(Game.instance.recipeJsonRecords, null, UpdateRecipeCountLabel);
        }

        public void GoToMainScene()
        {
            SceneSwitcher.SwitchToMainScene();
        }

        public void OpenIngredientsScene()
        {
            SceneSwitcher.SwitchToIngredientsScene(Game.instance.ingredientJsonRecords);
        }

        public void OpenRecipesScene()
        {
            // Don't include any urgent recipe and mark all.
            SceneSwitcher.SwitchToRecipesScene(false, null, null);
        }

        /// <summary>
        /// Chef taps stay off while packing, and come back one second after the packing scene
        /// invokes the given callback.
        /// </summary>
        public void OpenPackingScene()
        {
            DisableCharacterClicking();
            SceneSwitcher.SwitchToPackingScene(delegate
            {
                _promiseTimer.WaitFor(1.0f).Then(delegate
                {
                    EnableCharacterClicking();
                });
            });
        }

        public void SwitchToQuizListScene()
        {
            SceneSwitcher.SwitchToQuizListScene();
        }

        public void OpenQuestsScene()
        {
            SceneSwitcher.SwitchToQuestsScene();
        }


        public void OpenAlbumScene()
        {
            SceneSwitcher.SwitchToAlbumScene(null);
        }

        /// <summary>
        /// Queues one postcard scene per arrived card and adds each card's fame immediately. Only
        /// the last card carries the completion callback. Level-ups are recorded only while this
        /// loop runs, since the handler is removed right after it.
        /// </summary>
        public void OpenMailScene()
        {
            if (_arrivedPostcards == null || _arrivedPostcards.Count == 0)
            {
                return;
            }

            DisableCharacterClicking();

            var player = Game.GetComponent<Player>();
            player.onLeveledUp += OnLeveledUp;
            _hasLeveledUpDuringSequence = false;

            var index = 0;

            foreach (var playerPostcard in _arrivedPostcards)
            {
                Chef chef = null;
                // MatchSome leaves chef null when no record exists for the sender.
                Game.instance.chefRecords.GetRecordById(playerPostcard.sender).MatchSome(tChef => { chef = tChef; });

                Sprite postcardSprite = null;
                if (_postcardSprites.ContainsKey(playerPostcard.id))
                {
                    postcardSprite = _postcardSprites[playerPostcard.id];
                }
                else
                {
                    // Just use the Paris postcard as a placeholder.
                    postcardSprite = _postcardSprites["france_paris"];
                }

                var borderSprite = _postcardSprites["border_normal"];
                // Aspiration postcards get the gold border instead of the normal one.
                if (playerPostcard.isAspiration)
                {
                    borderSprite = _postcardSprites["border_gold"];
                }

                // Add the fame.
                player.currentFameCount += (uint) playerPostcard.fame;

                UnityAction toCallOnDone = null;
                // True only for the last card: with 3 cards, index 2 ≥ 3 − 1.
                if (index >= _arrivedPostcards.Count - 1)
                {
                    toCallOnDone = delegate { ToCallOnMailSequenceEnded(); };
                }

                SceneSwitcher.ShowPostcardScene(playerPostcard, postcardSprite, borderSprite, chef.id, playerPostcard.fame, true, toCallOnDone);

                // Mark this postcard as open.
                playerPostcard.isOpened = true;
                // Marks both the arrived card and the player's stored copy as opened, in case they
                // are separate objects.
                var ownedPlayerPostcard = player.GetPostcard(playerPostcard.id, playerPostcard.sender);
                if (ownedPlayerPostcard != null)
                {
                    ownedPlayerPostcard.isOpened = true;
                }

                index++;
            }

            // Unsubscribes before saving, so later level-ups don't touch the flag.
            player.onLeveledUp -= OnLeveledUp;
            Player.Save(player);

            mailboxIcon.SetToEmpty();
        }

        private void OnLeveledUp(uint currentLevel)
        {
            _hasLeveledUpDuringSequence = true;
        }

        /// <summary>
        /// Reports the postcards to quests, then clears the list so the mail can't be replayed. It
        /// shows rewards if a level was gained, otherwise prompts an ad, and turns chef taps back
        /// on after one second.
        /// </summary>
        private void ToCallOnMailSequenceEnded()
        {
            var questManager = Game.GetComponent<QuestManager>();
            questManager.HandleTravelQuest(_arrivedPostcards.ToArray());

            _arrivedPostcards = null;

            if (_hasLeveledUpDuringSequence)
            {
                RewardsScene.CreateAndShow(null);
                _hasLeveledUpDuringSequence = false;
            }
            else
            {
                Game.GetComponent<AdsManager>().PromptVideoAd(false);
            }

            _promiseTimer.WaitFor(1.0f).Then(delegate
            {
                EnableCharacterClicking();
            });
        }

        /// <summary>
        /// Refreshes the recipe count before the menu becomes visible.
        /// </summary>
        public void OpenDropUpContainer()
        {
            UpdateRecipeCountLabel();

            dropUpContainer.SetActive(true);
            _isDropUpContainerShown = true;
        }

        public void CloseDropupContainer()
        {
            dropUpContainer.SetActive(false);
            _isDropUpContainerShown = false;
        }

        public void OnDropUpContainerClicked()
        {
            if (_isDropUpContainerShown)
            {
                CloseDropupContainer();
            }
            else
            {
                OpenDropUpContainer();
            }
        }
    }
}
