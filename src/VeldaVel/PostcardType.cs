namespace VeldaVel
{
    /// <summary>
    /// A normal postcard, or a gold one sent by the chef the card names.
    /// </summary>
    public enum PostcardType
    {
        NORMAL,
        GOLD
    }
}
