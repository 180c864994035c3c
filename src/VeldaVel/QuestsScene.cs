/*
 * Shows up to three quests for the player and lets them claim rewards or abandon quests. Start
 * loads all quest records from the base scene bundle. GetQuestIds then works out which quests the
 * player holds, adding new ones on a new day, and those records are localized on their title and
 * passed to UpdateQuestList, which fills named containers. Only after that is today's login date
 * recorded and the player saved, so GetQuestIds always compares against the previous login.
 * Clicking a quest either claims its reward, when progress is complete, or offers to abandon it;
 * both go through NotificationScene and then redraw from _questList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Wellador;
using RSG;
using Debug = Wellador.Debug;

namespace VeldaVel
{
    public class QuestsScene : MonoBehaviour
    {
        public Transform questContainers;
        public GameObject emptyLabel;
        public QuestContainer questContainerPrefab;

        /// <summary>
        /// Loaded in Start, and GetQuestsWithFameRange reads it later, so loading must finish
        /// first.
        /// </summary>
        private JsonRecord<Quest> _questRecords;

        /// <summary>
        /// Localized copies of the quests on screen. It is set only when at least one quest exists,
        /// and it shrinks as quests are claimed or abandoned.
        /// </summary>
        private List<Quest> _questList;

        // Use this for initialization
        void Start()
        {
            var nullFieldsToCheck = new string[]{
                "questContainers",
                "questContainerPrefab",
                "emptyLabel"
            };
            MiscUtils.AssertIfNullFields(this, nullFieldsToCheck);

            var assetManager = Game.GetComponent<AssetBundleManager>();
            var localizationManager = Game.GetComponent<LocalizationManager>();
            var player = Game.GetComponent<Player>();

            _questRecords = new JsonRecord<Quest>();
            _questRecords.LoadAllRecordsFromFile(BundleType.BASE_SCENE_BUNDLE, "quests", assetManager, true)
            .Then(delegate
            {
                Quest[] quests = null;

                // Runs only after the records load, since picking new quests reads them through
                // GetQuestsWithFameRange.
                var questIds = GetQuestIds();
                if (questIds.Count > 0)
                {
                    // quests stays null unless the lookup returns records.
                    _questRecords.GetRecordsByIds(questIds.ToArray()).MatchSome(delegate(List<Quest> records)
                    {
                        quests = records.ToArray();
                    });

                    emptyLabel.SetActive(false);

                    // Localize the record
                    string[] keyStrings = {"title"};
                    // Only the title field is localized, in the current language, and the returned
                    // promise feeds the next Then.
                    return LocalizationManager.LocalizeDataObjects<Quest>(quests, keyStrings, assetManager, localizationManager.currentLanguage);
                }
                else
                {
                    emptyLabel.SetActive(true);
                    // An already resolved empty array keeps the chain's shape, so the next step
                    // still runs and hides the overlay.
                    var promise = new Promise<Quest[]>();
                    promise.Resolve(new Quest[0]);
                    return promise;
                }
            })
            .Then(delegate (Quest[] localizedQuests)
            {
                if (localizedQuests.Length > 0)
                {
                    _questList = new List<Quest>(localizedQuests);
                    UpdateQuestList(_questList.ToArray());
                }

                Game.instance.loadingOverlay.Hide();

                // Recorded after GetQuestIds has run, so today's date only counts as the last
                // login on the next visit.
                player.AddLoginDate(Game.GetCurrentDate());
                Player.Save(player);
            })
            .Catch(delegate (Exception exception)
            {
                Debug.LogError(exception);
            });
        }

        /// <summary>
        /// Slots 0 to 2 pair with children named QuestContainer0 to QuestContainer2 under
        /// questContainers. An existing container is reused and shown, or hidden when its slot has
        /// no quest. A missing container is created from the prefab and given that name so later
        /// calls find it.
        /// </summary>
        private void UpdateQuestList(Quest[] quests)
        {
            for (int index = 0; index < 3; ++index)
            {
                var containerName = "QuestContainer" + index;
                Quest quest = null;
                if (index < quests.Length)
                {
                    quest = quests[index];
                }

                QuestContainer questContainer = null;
                var questContainerTransform = questContainers.Find(containerName);

                if (questContainerTransform != null)
                {
                    questContainer = questContainerTransform.GetComponent<QuestContainer>();

                    if (quest == null)
                    {
                        questContainer.gameObject.SetActive(false);
                        return;
                    }
                    
                    questContainer.gameObject.SetActive(true);
                }
                else
                {
                    if (quest == null)
                    {
                        return;
                    }

                    questContainer = Instantiate(questContainerPrefab);
                    questContainer.name = containerName;
                }

                var ongoingQuest = GetOngoingQuest(quest.id);
                questContainer.Setup(quest, ongoingQuest, OnQuestButtonClicked);

                // SetParent keeps world scale by default, so localScale is reset to 1 afterwards
                // to match the container's layout.
                questContainer.transform.SetParent(questContainers);
                questContainer.transform.localScale = new Vector3(1, 1, 1);
            }
        }

        /// <summary>
        /// Linear search of the player's ongoing quests that returns the first one with a matching
        /// id, or null.
        /// </summary>
        private OngoingQuest GetOngoingQuest(string id)
        {
            var player = Game.GetComponent<Player>();
            foreach (var ongoingQuest in player.ongoingQuests)
            {
                if (ongoingQuest.id == id)
                {
                    return ongoingQuest;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the ids of the quests to show and may add new ones. An existing player keeps
        /// just the current list if they have three or more ongoing quests, no login dates, or a
        /// last login of today or later. Otherwise a new player gets three new quests and a
        /// returning player on a new day gets one, picked from quests within their fame range. For
        /// example, a player holding two quests who last logged in yesterday gets one more, for
        /// three ids.
        /// </summary>
        private List<string> GetQuestIds()
        {
            var player = Game.GetComponent<Player>();

            var result = new List<string>();

            if (player.initialQuestSetup && player.ongoingQuests.Count > 0)
            {
                foreach (var ongoingQuest in player.ongoingQuests)
                {
                    result.Add(ongoingQuest.id);
                }
            }
            
            // If we get 3 quests assigned to the player we can return the list of quest ids no matter what
            if (player.initialQuestSetup)
            {
                // Three or more ongoing quests, or no recorded login yet, ends the check here for
                // an existing player.
                if (player.loginDates.Count <= 0 || result.Count >= 3)
                {
                    return result;
                }
            }

            // Setup last login date to today
            DateTime lastLoginDate = Game.GetCurrentDate();
            // An existing player with no dates already returned above, so only a new player can
            // fall back to today here.
            if (player.loginDates != null && player.loginDates.Count > 0)
            {
                lastLoginDate = player.loginDates[player.loginDates.Count - 1];
            }

            // If the day hasn't passed yet and the player already hasn't been assigned quests,
            // or the day went back (time travel! or incorrect system clock), we can return the list of quest ids right away
            if (player.initialQuestSetup && ((lastLoginDate.Date == Game.GetCurrentDate().Date) || Game.GetCurrentDate().Date < lastLoginDate.Date))
            {
                return result;
            }

            // If we are here, it is surely a new day or the user is new.
            int normalQuestCount = 1;
            // The setup flag is set here and saved below, so the three-quest grant happens only
            // once.
            if (!player.initialQuestSetup)
            {
                normalQuestCount = 3;
                player.initialQuestSetup = true;
            }

            // Here we will assign new quests within the player's fame range.
            var weightedQuests = GetQuestsWithFameRange();
            // The loop stops early when GetRandomQuest finds nothing, so fewer than
            // normalQuestCount quests may be added.
            for (int index = 0; index < normalQuestCount; ++index)
            {
                var selectedQuest = GetRandomQuest(weightedQuests);
                if (selectedQuest == null)
                {
                    break;
                }
                result.Add(selectedQuest.id);

                // Also add in the ongoing quests and save it to disk
                player.ongoingQuests.Add(new OngoingQuest(selectedQuest));
            }

            Player.Save(player);
            return result;
        }

        /// <summary>
        /// Picks random entries until one is not already ongoing according to QuestManager. It
        /// tries at most 999 times and returns null when every try hits an ongoing quest.
        /// </summary>
        private Quest GetRandomQuest(Quest[] quests)
        {
            Quest result = null;
            var questManager = Game.GetComponent<QuestManager>();

            // Try 999 times max in case of an infinite loop
            for (int index = 999; index > 0; --index)
            {
                var randomQuest = quests[UnityEngine.Random.Range(0, quests.Length)];
                if (!questManager.IsAlreadyOngoing(randomQuest.id))
                {
                    result = randomQuest;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Filters all loaded quest records down to those QuestManager accepts for the player's
        /// fame.
        /// </summary>
        public Quest[] GetQuestsWithFameRange()
        {
            var questManager = Game.GetComponent<QuestManager>();

            var result = new List<Quest>();
            Quest[] records = null;

            var maybeRecords = _questRecords.GetAllRecords();
            maybeRecords.Match(
            delegate(List<Quest> tRecords)
            {
                records = tRecords.ToArray();
            },
            delegate()
            {
                Debug.LogError("Error courd not get records.");
            });

            // Get quests according to player fame
            foreach (var quest in records)
            {
                if (questManager.IsWithinFameReq(quest))
                {
                    result.Add(quest);
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// A quest is finished when its progress is at or above questQuantity. In that case the
        /// fame and gem rewards are added and the quest is dropped from both the player and
        /// _questList before the congratulation shows; otherwise the player is asked whether to
        /// abandon it.
        /// </summary>
        private void OnQuestButtonClicked(Quest quest)
        {
            Debug.Log("QUEST BUTTON CLICKED");

            var player = Game.GetComponent<Player>();
            var ongoingQuest = GetOngoingQuest(quest.id);

            // Finished - claim reward
            if (ongoingQuest.progress >= quest.questQuantity)
            {
                // Reward amounts are cast to uint before being added to the player's counts.
                player.currentFameCount += (uint)quest.rewardFameQuantity;
                player.currentGemCount += (uint)quest.rewardGemQuantity;
                player.ongoingQuests.Remove(ongoingQuest);

                Player.Save(player);

                _questList.Remove(quest);

                var sfxManager = Game.GetComponent<SfxManager>();
                AudioClip cheer = sfxManager.GetPreloadedSfx(SfxList.CHEER);

                string[] keyStrings = {"UI_CONGRATULATIONS", "UI_QUEST_REWARD_MESSAGE", "UI_OK"};
                // There is one entry per id: only the message takes the fame and gem amounts,
                // while the title and button get null.
                var variables = new LocalizationVariables[]
                {
                    null,
                    new LocalizationVariables(quest.rewardFameQuantity.ToString(), quest.rewardGemQuantity.ToString(), null),
                    null
                };
                // This OK callback replaces the notification's own close handler, so it unloads
                // the scene itself before redrawing the list and prompting an ad.
                NotificationScene.LocalizeThenCreateAndShow(keyStrings, variables, delegate
                {
                    SceneManager.UnloadScene("NotificationScene");
                    UpdateQuestList(_questList.ToArray());

                    var adsManager = Game.GetComponent<AdsManager>();
                    adsManager.PromptVideoAd(false);
                }, null, null, cheer, false, true);
            }
            // Button clicked - ask to cancel
            else
            {
                // Four ids give Yes and No buttons. Only Yes gets a callback, so No just closes
                // the notification without removing anything.
                string[] keyStrings = {"UI_QUEST_ABANDON_HEADER", "UI_QUEST_ABANDON_MESSAGE", "UI_YES", "UI_NO"};
                NotificationScene.LocalizeThenCreateAndShow(keyStrings, null, delegate
                {
                    // The quest is removed and the player saved only after the player confirms.
                    player.ongoingQuests.Remove(ongoingQuest);
                    Player.Save(player);

                    _questList.Remove(quest);
                    SceneManager.UnloadScene("NotificationScene");
                    UpdateQuestList(_questList.ToArray());
                });
            }
        }
    }
}
