namespace VeldaVel
{
    /// <summary>
    /// How close a typed answer is to the correct one: GREEN a match, YELLOW close, RED wrong.
    /// </summary>
    public enum AnswerMatchColors
    {
        GREEN,
        YELLOW,
        RED
    }
}
