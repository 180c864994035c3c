namespace VeldaVel
{
    /// <summary>
    /// The kind of quiz a set holds. TRIVIA comes first, so it is the default.
    /// </summary>
    public enum QuizType
    {
        TRIVIA,
        INGREDIENT,
        DISH
    }
}
