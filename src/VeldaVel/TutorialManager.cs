/*
 * Runs tutorials and tracks which ones the player has finished, by storing tutorial ids in the
 * Player component's finishedTutorials list. StartTutorial skips a finished tutorial; otherwise it
 * switches to the tutorial scene and, when that scene reports back, records completion and saves
 * before running the caller's callback. LoadTutorials loads the tutorial records and localizes
 * them, and it must resolve before GenerateTutorialPages reads those records.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.UI;
using RSG;
using Wellador;
using SafetyNet;
using Debug = Wellador.Debug;

namespace VeldaVel
{
    public class TutorialManager : MonoBehaviour
    {
        /// <summary>
        /// This stays null until LoadTutorials runs.
        /// </summary>
        private JsonRecord<Tutorial> _tutorialRecords;

        /// <summary>
        /// When the tutorial is already finished, the method returns without calling
        /// onTutorialEnded.
        /// </summary>
        public void StartTutorial(string tutorialId, UnityAction onTutorialEnded = null)
        {
            Player player = Game.GetComponent<Player>();
            if (player.finishedTutorials.Contains(tutorialId))
            {
                return;
            }
            
            // Completion is recorded and saved before the caller's callback runs, so the callback
            // sees the tutorial as finished.
            SceneSwitcher.SwitchToTutorialScene(tutorialId, (tTutorialId) => {
                OnFinishedTutorialSequence(tTutorialId);

                // forward action to caller
                if (onTutorialEnded != null)
                {
                    onTutorialEnded();
                }
            });
        }

        /// <summary>
        /// Adds the id once but does not save, unlike OnFinishedTutorialSequence; the change
        /// persists only at the next Player.Save.
        /// </summary>
        public void MarkAsFinished(string tutorialId)
        {
            if (HasFinishedTutorial(tutorialId))
            {
                return;
            }

            Player player = Game.GetComponent<Player>();
            player.finishedTutorials.Add(tutorialId);
        }

        /// <summary>
        /// An empty array returns true; otherwise the check stops at the first unfinished id.
        /// </summary>
        public bool HasFinishedTutorials(string[] tutorialIds)
        {
            foreach (string tutorialId in tutorialIds)
            {
                if (HasFinishedTutorial(tutorialId) == false)
                {
                    return false;
                }
            }

            return true;
        }

        public bool HasFinishedTutorial(string tutorialId)
        {
            Player player = Game.GetComponent<Player>();
            if (player.finishedTutorials.Contains(tutorialId))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns a promise that resolves after the "tutorials" records load and their "dialogue"
        /// field is localized. A failure in either step is logged, and the promise is rejected with
        /// that exception.
        /// </summary>
        public IPromise LoadTutorials()
        {
            Promise promise = new Promise();

            AssetBundleManager assetManager = Game.GetComponent<AssetBundleManager>();
            LocalizationManager localizationManager = Game.GetComponent<LocalizationManager>();

            _tutorialRecords = new JsonRecord<Tutorial>();
            _tutorialRecords.LoadAllRecordsFromFile(BundleType.PRE_SETUP_BUNDLE, "tutorials", assetManager, true)
                .Then(() => {

                    string[] localizedFields =
                    {
                        "dialogue"
                    };

                    // Returning the localization promise makes the next Then wait until
                    // localization has finished.
                    return localizationManager.LocalizeRecords<Tutorial>(_tutorialRecords, localizedFields, assetManager);
                }).Then(() => {
                    promise.Resolve();
                }).Catch((exception) => {
                    Debug.LogError(exception.ToString());
                    promise.Reject(exception);
                });

            return promise;
        }

        /// <summary>
        /// Builds one page for each record whose eventType is "tutorial" and whose section matches,
        /// in record order. It needs LoadTutorials to have resolved first.
        /// </summary>
        public TutorialPage[] GenerateTutorialPages(string sectionId)
        {
            List<Tutorial> records = null;
            _tutorialRecords.GetAllRecords().Match(
                (tRecords) => {
                    records = tRecords;
                },
                () => {
                    Debug.LogError("Cannot get records for " + sectionId);
                }
            );

            List<TutorialPage> tutorialPages = new List<TutorialPage>();
            foreach(Tutorial record in records)
            {
                // Records of any other eventType are skipped even when their section matches.
                if (record.eventType != "tutorial")
                {
                    continue;
                }

                if (record.section == sectionId)
                {
                    tutorialPages.Add(new TutorialPage(record));
                }
            }

            return tutorialPages.ToArray();
        }

        void Start()
        {
        }

        /// <summary>
        /// Adds the id once and saves only when it was new, so repeated completions cause no extra
        /// writes.
        /// </summary>
        void OnFinishedTutorialSequence(string tutorialId)
        {
            Player player = Game.GetComponent<Player>();

            if (player.finishedTutorials.Contains(tutorialId) == false)
            {
                player.finishedTutorials.Add(tutorialId);
                Player.Save(player);
            }
        }
    }
}
