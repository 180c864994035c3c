namespace VeldaVel
{
    /// <summary>
    /// What an ObjectPosition may show: a recipe, an ingredient, or EITHER picked at random.
    /// </summary>
    public enum ObjectPositionType
    {
        EITHER,
        RECIPE,
        INGREDIENT
    }
}
