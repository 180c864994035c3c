namespace VeldaVel
{
    /// <summary>
    /// The state of a quest container's button, which sets its label and what a click does.
    /// </summary>
    public enum QuestButtonType
    {
        NONE,
        CLAIM,
        CLAIMED,
        ABANDON
    }
}
