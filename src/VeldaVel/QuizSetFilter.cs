namespace VeldaVel
{
    /// <summary>
    /// Which quiz sets the quiz list shows.
    /// </summary>
    public enum QuizSetFilter
    {
        AVAILABLE,
        COMPLETED
    }
}
