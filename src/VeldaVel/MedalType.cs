namespace VeldaVel
{
    /// <summary>
    /// Medal earned for a completed quiz set. The lower-cased name of a medal other than NONE
    /// names its sprite, for example "medal_gold".
    /// </summary>
    public enum MedalType
    {
        NONE,
        BRONZE,
        SILVER,
        GOLD
    }
}
