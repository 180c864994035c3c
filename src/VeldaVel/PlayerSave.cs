using System;
using System.Collections.Generic;

namespace VeldaVel
{
    /// <summary>
    /// What a player save keeps. SaveManager copies each field by name to and from the Player
    /// member of the same name and type; the fame and gem counts and the fame level are Player
    /// properties.
    /// </summary>
    [Serializable]
    public struct PlayerSave
    {
        public bool initialQuestSetup;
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
        public Dictionary<string, List<FinishedQuizQuestion>> finishedQuizQuestionMap;

        public GameOptions gameOptions;

        public uint currentFameCount;
        public uint currentGemCount;
        public uint currentFameLevel;
        public string currentActiveTheme;
    }
}
