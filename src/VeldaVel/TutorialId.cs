namespace VeldaVel
{
    /// <summary>
    /// Tutorial sections, as named in the tutorials record. Each value is the member name in lower
    /// case, for example FAME2 is "fame2".
    /// </summary>
    public static class TutorialId
    {
        public const string START = "start";
        public const string ALBUM_FIRST_TIME = "album_first_time";
        public const string INVENT_FIRST_TIME = "invent_first_time";
        public const string QUIZ_FIRST_TIME = "quiz_first_time";
        public const string STORE_FIRST_TIME = "store_first_time";
        public const string TRAVEL_FIRST_TIME = "travel_first_time";
        public const string QUESTION_WRONG = "question_wrong";
        public const string QUESTION_WRONG_END = "question_wrong_end";
        public const string FAME2 = "fame2";
        public const string FAME3 = "fame3";
        public const string FAME3_END = "fame3_end";
        public const string FAME5 = "fame5";
        public const string FAME9 = "fame9";
    }
}
