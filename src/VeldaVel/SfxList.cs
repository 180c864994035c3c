namespace VeldaVel
{
    /// <summary>
    /// Names of the clips in SfxManager.preloadedSfx. Each value is the member name in lower case,
    /// for example BUTTON_CLOSE is "button_close".
    /// </summary>
    public static class SfxList
    {
        public const string BUTTON_CHOOSE = "button_choose";
        public const string BUTTON_CLOSE = "button_close";
        public const string CHEER = "cheer";
        public const string FAILURE_SHORT = "failure_short";
        public const string MEDAL = "medal";
        public const string TREASURE_HEAVY = "treasure_heavy";
        public const string TREASURE_MEDIUM = "treasure_medium";
        public const string UPGRADE = "upgrade";
        public const string WHOOSH = "whoosh";
        public const string WRONG = "wrong";
    }
}
