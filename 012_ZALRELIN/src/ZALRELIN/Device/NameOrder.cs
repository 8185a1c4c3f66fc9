namespace ZALRELIN.Device
{
    /// <summary>
    /// The order in which a contact's name parts are joined into the full name.
    /// </summary>
    public enum NameOrder
    {
        /// <summary>Family name first under a Chinese, Japanese or Korean culture, else given name first.</summary>
        Default = 0,
        /// <summary>Given name, middle name, family name.</summary>
        GFMS = 1,
        /// <summary>Family name first.</summary>
        EastFirstName = 2,
    }
}
