namespace VeldaVel
{
    /// <summary>
    /// The gem packs sold for money. The lower-cased name is the store product id, for example
    /// "gems_10".
    /// </summary>
    public enum VirtualGood
    {
        GEMS_10,
        GEMS_50,
        GEMS_100,
        GEMS_500,
        GEMS_999
    }
}
