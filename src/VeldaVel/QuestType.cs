namespace VeldaVel
{
    /// <summary>
    /// What a quest counts. Parsed from the upper-cased questType of a quest record.
    /// </summary>
    public enum QuestType
    {
        INVENT_GENERAL,
        INVENT_TYPE,
        INVENT_GEO,
        TRAVEL_GENERAL,
        TRAVEL_CHEF,
        TRAVEL_LOCATION,
        QUIZ_QUESTION,
        QUIZ_QUIZ,
        STORE_FURNITURE,
        STORE_SKIN
    }
}
