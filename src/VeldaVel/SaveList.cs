namespace VeldaVel
{
    /// <summary>
    /// The save files. The lower-cased name is the file name, for example "player".
    /// </summary>
    public enum SaveList
    {
        PLAYER,
        QUIZZES
    }
}
