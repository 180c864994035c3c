/*
 * Grants and displays the rewards of the player's current fame level. CreateAndShow does the
 * granting: it adds the level's ingredients and chef to the player's unlocked lists without
 * duplicates, collects the non-empty reward ids, and pushes RewardsScene with them as parameters.
 * ReceiveSceneParameters reads those parameters back. Start hides every slot, fetches each sprite
 * asynchronously, and reveals each slot with an enter animation as its sprite arrives; it also
 * loads the fame card and plays the upgrade sound. OnCloseButtonClicked unloads the scene, may
 * prompt a video ad, and then runs the close callback.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Wellador;
using RSG;
using UnityEngine.Events;
using Debug = Wellador.Debug;

namespace VeldaVel
{
    public class RewardsScene : SceneComponent
    {
        /// <summary>
        /// Ingredient slots, filled in the order of _ingredientRewardIds: the first id goes to
        /// ingrIcon1 and so on.
        /// </summary>
        public Image ingrIcon1;
        public Image ingrIcon2;
        public Image ingrIcon3;
        public Image ingrIcon4;
        public Image ingrIcon5;

        public Image chefIcon;
        public GameObject unlockedChefContainer;

        public Image fameLevelIcon;
        public TMP_Text fameLevelLabel;

        private UnityAction _toCallOnClosed;

        /// <summary>
        /// Holds up to five non-empty ingredient ids. A null or empty chef id means there is no
        /// chef reward.
        /// </summary>
        private string[] _ingredientRewardIds;
        private string _chefRewardId;

		public override void ReceiveSceneParameters(SceneParameters sceneParameters)
		{
            // These parameter names match the anonymous object that CreateAndShow builds.
            _ingredientRewardIds = GetSceneParameter<string[]>(
                "pIngredientRewardIds", sceneParameters, false);
            _chefRewardId = GetSceneParameter<string>(
                "pChefRewardId", sceneParameters, true);

            _toCallOnClosed = GetSceneParameter<UnityAction>("pToCallOnClosed", sceneParameters, true);
		}

        ///<summary> Instantiaties a single Rewards Scene that handles itself once shown.
        /// </summary>
        ///<param name="toCallOnClosed">
        ///An optional UnityAction to call after closing.</param>
        public static void CreateAndShow(UnityAction toCallOnClosed = null)
        {
            // Unlocking happens here, before the scene is queued, so the player's unlocked lists
            // already change even if the scene never shows.
            Player player = Game.GetComponent<Player>();

            // Update the unlocked ingredients first
            Action<string> doUnlockIngredientFromId = (ingredientId) =>
            {
                // Null and empty ids are skipped. The Contains check prevents duplicates, so
                // repeated calls for the same level leave the list unchanged.
                if (ingredientId != null && ingredientId != string.Empty)
                {
                    if (!player.unlockedIngredients.Contains(ingredientId))
                    {
                        player.unlockedIngredients.Add(ingredientId);
                    }
                }
            };

            JsonRecord<FameLevel> fameLevelsRecords = Game.instance.fameLevelRecords;
            // Always uses the player's current fame level, so the caller must raise that level
            // before calling CreateAndShow.
            FameLevel currentFameLevel = FameLevel.GetFameLevel(fameLevelsRecords, player.currentFameLevel);

            doUnlockIngredientFromId(currentFameLevel.ingredientUnlocked1);
            doUnlockIngredientFromId(currentFameLevel.ingredientUnlocked2);
            doUnlockIngredientFromId(currentFameLevel.ingredientUnlocked3);
            doUnlockIngredientFromId(currentFameLevel.ingredientUnlocked4);
            doUnlockIngredientFromId(currentFameLevel.ingredientUnlocked5);

            // Update the unlocked chef
            if (currentFameLevel.chefUnlocked != null && currentFameLevel.chefUnlocked != string.Empty)
            {
                string chefToBeUnlocked = currentFameLevel.chefUnlocked;
                
                if (!player.unlockedChefs.Contains(chefToBeUnlocked))
                {
                    player.unlockedChefs.Add(chefToBeUnlocked);
                }
            }

            // Prepare the ids for showing in the rewards scene
            string rewardChefId = null;
            // The chef id stays null when the level unlocks no chef, and Start then hides the
            // whole chef section.
            if (currentFameLevel.chefUnlocked != null &&
                currentFameLevel.chefUnlocked != string.Empty)
            {
                rewardChefId = currentFameLevel.chefUnlocked;
            }

            List<string> ingredientRewardIds = new List<string>();
            // Collects reward ids without checking whether they were already unlocked. Empty
            // fields are skipped, so if only ingredientUnlocked2 and ingredientUnlocked4 are set,
            // they fill the first two slots.
            Action<string> processRewardIngredientId = (ingredientUnlocked) =>
            {
                if (ingredientUnlocked != null && ingredientUnlocked != string.Empty)
                {
                    ingredientRewardIds.Add(ingredientUnlocked);
                }
            };
            processRewardIngredientId(currentFameLevel.ingredientUnlocked1);
            processRewardIngredientId(currentFameLevel.ingredientUnlocked2);
            processRewardIngredientId(currentFameLevel.ingredientUnlocked3);
            processRewardIngredientId(currentFameLevel.ingredientUnlocked4);
            processRewardIngredientId(currentFameLevel.ingredientUnlocked5);

            SceneParameters rewardsSceneParameters = new SceneParameters(new
            {
                pIngredientRewardIds = ingredientRewardIds.ToArray(),
                pChefRewardId = rewardChefId,
                pToCallOnClosed = toCallOnClosed
            });

            // The scene is pushed rather than loaded, and closing it unloads only RewardsScene.
            SceneManager.QueueScene("RewardsScene", rewardsSceneParameters, null, LoadSceneType.PUSH);

        }

        // Use this for initialization
        void Start()
        {
            // Assert that the required components are not null

            string[] requiredFieldNames =
            {
                "ingrIcon1",
                "ingrIcon2",
                "ingrIcon3",
                "ingrIcon4",
                "ingrIcon5",
                "chefIcon",
                "unlockedChefContainer",
                "fameLevelIcon",
                "fameLevelLabel"
            };

            MiscUtils.AssertIfNullFields(this, requiredFieldNames);

            // Every slot starts hidden, and only a successful fetch reveals one. A failed or
            // missing asset therefore leaves its slot empty instead of showing a stale image.
            ingrIcon1.gameObject.SetActive(false);
            ingrIcon2.gameObject.SetActive(false);
            ingrIcon3.gameObject.SetActive(false);
            ingrIcon4.gameObject.SetActive(false);
            ingrIcon5.gameObject.SetActive(false);

            chefIcon.transform.parent.gameObject.SetActive(false);
            unlockedChefContainer.SetActive(false);

            AssetBundleManager assetBundleManager = Game.GetComponent<AssetBundleManager>();

            string[] bundlesToCheck = new string[] { BundleType.INGREDIENTS_BUNDLE };
            // The count maps the nth reward id to the nth icon field.
            int count = 0;

            foreach (string ingredientRewardId in _ingredientRewardIds)
            {
                Image ingredientIcon = null;
                switch (count)
                {
                    case 0:
                        ingredientIcon = ingrIcon1;
                        break;
                    case 1:
                        ingredientIcon = ingrIcon2;
                        break;
                    case 2:
                        ingredientIcon = ingrIcon3;
                        break;
                    case 3:
                        ingredientIcon = ingrIcon4;
                        break;
                    case 4:
                        ingredientIcon = ingrIcon5;
                        break;
                }

                // The fetches run independently and may finish in any order. Each closure captures
                // its own ingredientIcon and id, because both are declared inside the loop body.
                assetBundleManager.FetchAsset<Sprite>(bundlesToCheck,
                                                   ingredientRewardId,
                                                   cacheAssets: true)
                .Then((Sprite tSprite) =>
                {
                    // The tooltip shows the ingredient id after CapitalizeFirstLetters, not a
                    // looked-up display name.
                    ingredientIcon.GetComponent<ImageWithTooltip>().SetTooltipText(MiscUtils.CapitalizeFirstLetters(ingredientRewardId));
                    ingredientIcon.gameObject.SetActive(true);
                    ingredientIcon.sprite = tSprite;
                    ingredientIcon.GetComponent<Animator>().SetTrigger("EnterTrigger");
                }).Catch((exception) =>
                {
                    Debug.LogError("Could not fetch asset for " + ingredientRewardId + ": " + exception.ToString());
                });
                count++;
            }

            // For the chef reward
            if (_chefRewardId != null && _chefRewardId != string.Empty)
            {
                // The container appears at once. The portrait itself is revealed only after both
                // the sprite named "chef_<id>_portrait" and the chef record are found.
                unlockedChefContainer.SetActive(true);
                assetBundleManager.FetchAsset<Sprite>(BundleType.CHEF_ICONS_BUNDLE,
                                                       "chef_" + _chefRewardId + "_portrait",
                                                       cacheAssets: true)
                .Then((Sprite tSprite) =>
                {
                    Game.instance.chefRecords.GetRecordById(_chefRewardId).Match(
                        (Chef chefRecord) =>
                        {
                            chefIcon.GetComponent<ImageWithTooltip>().SetTooltipText(chefRecord.name);
                            chefIcon.transform.parent.gameObject.SetActive(true);
                            chefIcon.GetComponent<Animator>().SetTrigger("EnterTrigger");
                            chefIcon.sprite = tSprite;
                        },
                        () =>
                        {
                            // If the record is missing, the portrait parent stays hidden inside
                            // the already visible container.
                            Debug.Log("Cannot fetch " + _chefRewardId + " from Chef Records");

                        });
                }).Catch((exception) =>
                {
                    Debug.LogError("Could not fetch asset for " + _chefRewardId + ": " + exception);
                });
            }

            // For the fame level
            Player player = Game.GetComponent<Player>();
            JsonRecord<FameLevel> fameLevelsRecords = Game.instance.fameLevelRecords;
            FameLevel fameLevel = FameLevel.GetFameLevel(fameLevelsRecords, player.currentFameLevel);
            // The label shows the level's id. The card icon is the asset "cardicon_" plus the
            // level's fameGem, loaded from common_bundle.
            fameLevelLabel.text = fameLevel.id;
            string cardAssetName = "cardicon_" + fameLevel.fameGem;
            assetBundleManager.FetchAsset<Sprite>("common_bundle",
                        cardAssetName,
                        cacheAssets: true)
            .Then((Sprite sprite) =>
            {
                // The upgrade sound plays only after the card sprite loads, so a failed fetch also
                // skips the sound.
                fameLevelIcon.sprite = sprite;
                // Play the applause sfx
                SfxManager sfxManager = Game.GetComponent<SfxManager>();
                AudioSource audioSource = Game.GetComponent<AudioSource>();
                audioSource.PlayOneShot(sfxManager.GetPreloadedSfx(SfxList.UPGRADE));
            }).Catch((exception) =>
            {
                Debug.LogError("Could not get the cardAsset " + cardAssetName + " from common_bundle.");
            });
        }

        public void OnCloseButtonClicked()
        {
            // The scene is unloaded first. A video ad is prompted only if all five listed
            // tutorials are finished, and the close callback runs last, after the ad prompt.
            SceneManager.UnloadScene("RewardsScene");

            // Call up the promptad, but only if user has finished all the tutorial scenes.
            string[] tutorialIds = new string[] { "fame2", "fame3", "fame5", "fame9", "fame10" };
            if (Game.GetComponent<TutorialManager>().HasFinishedTutorials(tutorialIds))
            {
                Game.GetComponent<AdsManager>().PromptVideoAd();
            }

            if (_toCallOnClosed != null)
            {
                _toCallOnClosed();
            }
        }
    }
}
