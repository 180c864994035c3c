/*
 * Holds the player's persistent progress on a Unity component: unlock lists, quiz and tutorial
 * progress, purchases, postcards, traveling chefs, and the fame and gem counters. Awake replaces
 * every null list and dictionary with an empty one, so the lookup and add helpers can iterate
 * without null checks. Setting currentFameCount runs level-up detection against
 * Game.instance.fameLevelRecords before storing the value and raising the change event. Save and
 * Load move the whole object through SaveManager under the PLAYER save name. The traveler, fame
 * and ClearTutorials helpers save at once, while the Add helpers only change memory until the next
 * save.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Wellador;
using RSG;
using SafetyNet;
using Debug = Wellador.Debug;

namespace VeldaVel
{ 
    /// <summary>
    /// Snapshot of a quest's id, type, conditional and fame bounds, taken when the quest starts;
    /// progress is not set by the constructor, so it starts at 0.
    /// </summary>
    [Serializable]
    public class OngoingQuest
    {
        public string id;
        public QuestType questType;
        public int progress;

        public string questConditional;
        public int fameReqMin;
        public int fameReqMax;

        public OngoingQuest(Quest quest)
        {
            this.id = quest.id;
            this.questType = quest.GetQuestType();
            this.questConditional = quest.questConditional;
            this.fameReqMin = quest.fameReqMin;
            this.fameReqMax = quest.fameReqMax;
        }
    }

    public class Player : MonoBehaviour
    {
        public bool initialQuestSetup;
        /// <summary>
        /// AddLoginDate keeps at most one entry per calendar day here.
        /// </summary>
        public List<DateTime> loginDates;
        public List<string> unlockedRecipes;
        public List<string> unlockedIngredients;
        public List<string> unlockedChefs;
        public List<string> finishedQuizSets;
        public List<string> purchasedQuizSets;
        public List<string> finishedTutorials;
        public List<OngoingQuest> ongoingQuests;

        public List<PurchasedSkin> purchasedChefSkins;
        public List<TravelingChef> travelingChefs;
        public List<Furniture> purchasedFurnitures;
        public List<BaseTheme> purchasedThemes;
        public List<PlayerPostcard> receivedPostcards;
        public Dictionary<string, string> equippedChefSkins;
        /// <summary>
        /// Keyed by quiz id, which is the part of a question id before its first underscore. Each
        /// list holds the finished questions of that quiz, and AddFinishedQuizQuestion keeps
        /// question ids from repeating within it.
        /// </summary>
        public Dictionary<string, List<FinishedQuizQuestion>> finishedQuizQuestionMap;

        public GameOptions gameOptions;

        public uint test = 55;
        private uint _currentFameCount;
        private uint _currentGemCount;
        /// <summary>
        /// Starts at 1, which is the lowest level the setter allows.
        /// </summary>
        private uint _currentFameLevel = 1;

        /// <summary>
        /// A uint cannot go below 0, so the clamp only turns 0 into 1. ClearTutorials and
        /// HandleLevelingUp write the backing field directly and skip this check.
        /// </summary>
        public uint currentFameLevel
        {
            get { return _currentFameLevel; }
            set {
                _currentFameLevel = value;
                if (_currentFameLevel < 1)
                {
                    _currentFameLevel = 1;
                }
            }
        }
        /// <summary>
        /// Any write, including a write that leaves the value unchanged, runs level-up detection
        /// and then notifies currentFameCountChanged listeners with the new total.
        /// </summary>
        public uint currentFameCount
        {
            get { return _currentFameCount; }
            set
            {
                // This must run before the assignment, because it compares the level of the old
                // count with the level of the new one.
                HandleLevelingUp(_currentFameCount, value);

                _currentFameCount = value;
                if (currentFameCountChanged != null)
                { 
                    currentFameCountChanged(_currentFameCount);
                }
            }
        }
        /// <summary>
        /// There is no clamping; listeners receive the new gem total on every assignment.
        /// </summary>
        public uint currentGemCount
        {
            get { return _currentGemCount; }
            set {
                _currentGemCount = value;
                if (currentGemCountChanged != null)
                { 
                    currentGemCountChanged(_currentGemCount);
                }
            }
        }
        /// <summary>
        /// InitializeVariables replaces a null or empty value with "default".
        /// </summary>
        public string currentActiveTheme = string.Empty;

        public delegate void ChangedHandler(uint amount);
        public event ChangedHandler currentFameCountChanged;
        public event ChangedHandler currentGemCountChanged;
        /// <summary>
        /// This is raised only when fame moves the player to a higher level, and it passes the new
        /// level number.
        /// </summary>
        public event ChangedHandler onLeveledUp;

        /// <summary>
        /// Returns the unlocked chefs that are not in travelingChefs, in unlock order. For example,
        /// with unlocked a, b and c and b traveling, the result is a and c.
        /// </summary>
        public string[] GetAvailableChefs()
        {
            List<string> availableChefs = new List<string>();
            foreach (string chefId in unlockedChefs)
            {
                bool isUnavailable = false;
                foreach (TravelingChef travelingChef in travelingChefs)
                {
                    if (travelingChef.chefId == chefId)
                    {
                        isUnavailable = true;
                        break;
                    }
                }

                if (isUnavailable == false)
                {
                    availableChefs.Add(chefId);
                }
            }

            return availableChefs.ToArray();
        }

        /// <summary>
        /// Matches the full store id, which is what Initialize stores as Furniture.id.
        /// </summary>
        public bool HasPurchasedFurniture(string storeId)
        {
            foreach (Furniture furniture in purchasedFurnitures)
            {
                if (furniture.id == storeId)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A question id "q3_7" is filed under "q3". A question already recorded is ignored, and
        /// the first finished question of a quiz creates that quiz's list.
        /// </summary>
        public void AddFinishedQuizQuestion(FinishedQuizQuestion finishedQuizQuestion)
        {
            string quizId = finishedQuizQuestion.quizQuestionId.Split('_')[0];
            if (HasFinishedQuizQuestion(finishedQuizQuestion.quizQuestionId) == false)
            {
                if (finishedQuizQuestionMap.ContainsKey(quizId))
                {
                    finishedQuizQuestionMap[quizId].Add(finishedQuizQuestion);
                }
                else
                {
                    List<FinishedQuizQuestion> finishedQuizQuestions = new List<FinishedQuizQuestion>();
                    finishedQuizQuestions.Add(finishedQuizQuestion);

                    finishedQuizQuestionMap.Add(quizId, finishedQuizQuestions);
                }
            }
        }

        /// <summary>
        /// Uses the same prefix rule as AddFinishedQuizQuestion to find the quiz's list, then scans
        /// that list for the exact question id.
        /// </summary>
        public bool HasFinishedQuizQuestion(string quizQuestionId)
        {
            string quizId = quizQuestionId.Split('_')[0];
            if (finishedQuizQuestionMap.ContainsKey(quizId) == false)
            {
                return false;
            }

            List<FinishedQuizQuestion> finishedQuizQuestions = finishedQuizQuestionMap[quizId];
            foreach (FinishedQuizQuestion finishedQuizQuestion in finishedQuizQuestions)
            {
                if (finishedQuizQuestion.quizQuestionId == quizQuestionId)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds the id only if it is not already present, so the list holds no duplicates.
        /// </summary>
        public void AddPurchasedQuizSets(string quizSetId)
        {
            if (purchasedQuizSets.Contains(quizSetId) == false)
            {
                purchasedQuizSets.Add(quizSetId);
            }
        }

        /// <summary>
        /// Adds the id only if it is not already present, so the list holds no duplicates.
        /// </summary>
        public void AddFinishedQuizSets(string quizSetId)
        {
            if (finishedQuizSets.Contains(quizSetId) == false)
            {
                finishedQuizSets.Add(quizSetId);
            }
        }

        /// <summary>
        /// A postcard is identified by id and sender together, so the same postcard sent by two
        /// chefs gives two entries. Returns null when there is no match.
        /// </summary>
        public PlayerPostcard GetPostcard(string postcardId, string sender)
        {
            foreach (PlayerPostcard postcard in receivedPostcards)
            {
                if (postcard.id == postcardId && postcard.sender == sender)
                {
                    return postcard;
                }
            }

            return null;
        }

        /// <summary>
        /// A postcard whose id and sender are already present is dropped without a log. The method
        /// does not save.
        /// </summary>
        public void AddPostcard(PlayerPostcard playerPostcard)
        {
            PlayerPostcard duplicatePostcard = GetPostcard(playerPostcard.id, playerPostcard.sender);
            if (duplicatePostcard != null)
            {
                return;
            }

            receivedPostcards.Add(playerPostcard);
            DebugOverlay.Log(playerPostcard.id + " postcard from " + playerPostcard.sender + " has arrived.", true);
        }

        /// <summary>
        /// Returns the postcards whose isOpened is false, in the order they were received. It
        /// returns an empty array when there are none or when the list is null.
        /// </summary>
        public PlayerPostcard[] GetUnopenedPostcards()
        {
            List<PlayerPostcard> postcards = new List<PlayerPostcard>();
            if (receivedPostcards != null)
            {
                foreach (PlayerPostcard receivedPostcard in receivedPostcards)
                {
                    if (!receivedPostcard.isOpened)
                    {
                        postcards.Add(receivedPostcard);
                    }
                }
            }

            if (postcards != null)
            {
                return postcards.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Compares against fullId, which is the store id passed to the BaseTheme constructor.
        /// </summary>
        public bool HasPurchasedTheme(string themeId)
        {
            foreach (BaseTheme purchasedTheme in purchasedThemes)
            {
                if (purchasedTheme.fullId == themeId)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Dates are compared by year, month and day only. A second login at 21:00 on a day already
        /// logged at 09:00 only logs a warning.
        /// </summary>
        public void AddLoginDate(DateTime currentDate)
        {
            foreach (DateTime logDate in loginDates)
            {
                if (logDate.Year == currentDate.Year &&
                    logDate.Month == currentDate.Month &&
                    logDate.Day == currentDate.Day
                )
                {
                    Debug.LogWarning("The date " + currentDate.ToString() + " already added to the loginDates!");
                    return;
                }
            }

            loginDates.Add(currentDate);
        }

        /// <summary>
        /// Unity calls Awake once when the component is created, before its Start, so the
        /// collections are non-null before other code uses them.
        /// </summary>
        void Awake()
        {
            InitializeVariables();
        }

        /// <summary>
        /// Only null members are filled, so values already present on the component are kept.
        /// </summary>
        void InitializeVariables()
        {

            if (currentActiveTheme == null || currentActiveTheme == string.Empty)
            {
                currentActiveTheme = "default";
            }

            if (finishedQuizSets == null)
            {
                finishedQuizSets = new List<string>();
            }
            
            if (finishedTutorials == null)
            {
                finishedTutorials = new List<string>();
            }

            if (purchasedQuizSets == null)
            {
                purchasedQuizSets = new List<string>();
            }

            if (purchasedChefSkins == null)
            {
                purchasedChefSkins = new List<PurchasedSkin>();
            }

            if (equippedChefSkins == null)
            {
                equippedChefSkins = new Dictionary<string, string>();
            }

            if (finishedQuizQuestionMap == null)
            {
                finishedQuizQuestionMap = new Dictionary<string, List<FinishedQuizQuestion>>();
            }

            if (travelingChefs == null)
            {
                travelingChefs = new List<TravelingChef>();
            }

            if (unlockedIngredients == null)
            {
                unlockedIngredients = new List<string>();
            }

            if (unlockedRecipes == null)
            {
                unlockedRecipes = new List<string>();
            }

            if (unlockedChefs == null)
            {
                unlockedChefs = new List<string>();
            }

            if (purchasedFurnitures == null)
            {
                purchasedFurnitures = new List<Furniture>();
            }

            if (purchasedThemes == null)
            {
                purchasedThemes = new List<BaseTheme>();
            }

            if (receivedPostcards == null)
            {
                receivedPostcards = new List<PlayerPostcard>();
            }

            if (loginDates == null)
            {
                loginDates = new List<DateTime>();
            }

            if (ongoingQuests == null)
            {
                ongoingQuests = new List<OngoingQuest>();
            }

            if (gameOptions == null)
            {
                gameOptions = new GameOptions();
            }

            // gameOptions.Initialize runs every time, including when gameOptions already existed.
            gameOptions.Initialize();
        }

        /// <summary>
        /// Grants the player every store item that costs 0 gems in the furniture and theme
        /// categories; other categories are ignored. Items the player already owns are skipped, so
        /// repeated calls add no duplicates. The lists must already exist, which Awake ensures.
        /// </summary>
        public void Initialize(JsonRecord<StoreItem> storeRecords)
        {
            storeRecords.GetAllRecords().Match(
                (storeItems) => {
                    foreach (StoreItem storeItem in storeItems)
                    {
                        if (storeItem.gemCost == 0)
                        {
                            if (storeItem.category == "furniture" && HasPurchasedFurniture(storeItem.id) == false)
                            {
                                // The Furniture constructor needs an id with at least three
                                // underscore-separated parts.
                                purchasedFurnitures.Add(new Furniture(storeItem.id));
                            }
                            else if (storeItem.category == "theme" && HasPurchasedTheme(storeItem.id) == false)
                            {
                                purchasedThemes.Add(new BaseTheme(storeItem.id));
                            }
                        }
                    }
                },
                () => {
                    Debug.LogError("Could not get all records.");
                }
            );
        }

        /// <summary>
        /// Writes the whole object to the PLAYER save and returns the same instance.
        /// </summary>
        public static Player Save(Player instance)
        {
            SaveManager.SaveClassObjectToFile<Player, PlayerSave>(SaveList.PLAYER.ToString(), instance);
            return instance;
        }

        /// <summary>
        /// On success this returns the Player read from file; on failure it logs an error and
        /// returns the passed instance unchanged. Callers must use the return value.
        /// </summary>
        public static Player Load(Player instance)
        {
            string filename = SaveList.PLAYER.ToString();
            Option<Player> player = SaveManager.LoadClassObjectFromFile<Player, PlayerSave>(filename, instance);
            player.Match(
                (tPlayer) => {
                    instance = tPlayer;
                },
                () => {
                    Debug.LogError("Error loading playersave from file!");
                }
            );

            return instance;
        }

        /// <summary>
        /// Calls ZeroOutTimes on each traveler and saves. The travelers stay in travelingChefs, so
        /// they remain unavailable in GetAvailableChefs.
        /// </summary>
        public void CallTravelersHome()
        {
            foreach (TravelingChef travelingChef in travelingChefs)
            {
                travelingChef.ZeroOutTimes();

                DebugOverlay.Log("Called " + travelingChef.chefId + " home.", true);
            }

            Player.Save(this);
        }

        public void SavePlayerData()
        {
            DebugOverlay.Log("Player data saved.", true);
            Player.Save(this);
        }

        /// <summary>
        /// Goes through the currentFameCount setter, so level-up and change events fire. A negative
        /// amount wraps in unchecked arithmetic: 100 plus (uint)-5 gives 95.
        /// </summary>
        public void IncreaseFame(int amount)
        {
            currentFameCount += (uint) amount;
            DebugOverlay.Log("currentFameCount is now " + currentFameCount.ToString(), true);
            Player.Save(this);
        }

        /// <summary>
        /// Moves both deadlines of every traveler 10 minutes earlier, saves, and then logs the
        /// remaining times.
        /// </summary>
        public void ReduceTime()
        {
            foreach (TravelingChef travelingChef in travelingChefs)
            {
                travelingChef.timeToEndTravel = travelingChef.timeToEndTravel.AddMinutes(-10);
                travelingChef.timeToSendPostcard = travelingChef.timeToSendPostcard.AddMinutes(-10);
            }

            Player.Save(this);

            LogTravelers();
        }

        public void LogTravelers()
        {
            foreach (TravelingChef travelingChef in travelingChefs)
            {
                DebugOverlay.Log("Chef " + travelingChef.chefId + " remaining time: " + travelingChef.GetArrivalRemainingTime() +
                    "; Postcard remaining time " + travelingChef.GetPostcardRemainingTime() + ";", true);
            }
        }

        /// <summary>
        /// Resets tutorials, the level, unlocked chefs, unlocked ingredients and finished quiz
        /// sets, then saves. The fame count and the other lists are left as they were.
        /// </summary>
        public void ClearTutorials()
        {
            finishedTutorials = new List<string>();
            // Writing the field skips the setter; no onLeveledUp event is raised.
            _currentFameLevel = 1;
            unlockedChefs = new List<string>();
            unlockedIngredients = new List<string>();
            finishedQuizSets = new List<string>();

            Player.Save(this);
        }

        /*
            Assess the new current level based on the new fame amount
            Call any onLevelUp events
        */
        private void HandleLevelingUp(uint previousFamePoints, uint currentFamePoints)
        {
            // Loading the player sets the fame count before the fame levels are loaded.
            if (Game.instance.fameLevelRecords == null)
            {
                return;
            }

            // Both levels come from scanning the records. With minima 0 and 100, a change from 90
            // to 120 moves from level 1 to level 2 and raises onLeveledUp with 2.
            JsonRecord<FameLevel> fameLevelRecords = Game.instance.fameLevelRecords;
            FameLevel previousFameLevel = FameLevel.GetFameLevelWithAmount(fameLevelRecords, previousFamePoints);
            FameLevel currentFameLevel = FameLevel.GetFameLevelWithAmount(fameLevelRecords, currentFamePoints);

            // Level ids must parse as integers.
            int previousLevelId = int.Parse(previousFameLevel.id);
            int currentLevelId = int.Parse(currentFameLevel.id);

            // A drop in fame never lowers _currentFameLevel here; only a rise changes it.
            if (currentLevelId > previousLevelId)
            {
                _currentFameLevel = (uint) currentLevelId;

                if (onLeveledUp != null)
                {
                    onLeveledUp(_currentFameLevel);
                }
            }
        }
    }
}
