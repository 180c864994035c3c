namespace VeldaVel
{
    /// <summary>
    /// The item store tabs. NONE comes first and means no tab is shown. A tab button's category
    /// string, upper-cased, is the member name, for example "skins" gives SKINS.
    /// </summary>
    public enum StoreCategory
    {
        NONE,
        GEMS,
        ROOMS,
        FURNITURE,
        SKINS
    }
}
