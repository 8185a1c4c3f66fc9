namespace ZALRELIN.Device
{
    /// <summary>
    /// Kind of a favorite folder.
    /// </summary>
    public enum FavoriteSubClass
    {
        None = 0,
        General = 1,
        Listitem = 2,
        Default = 3,
        UserDefined = 4,
        GeneralFavoriteFolder = 5,
        UserFavoriteFolder = 6,
        VideoFavorite = 7,
        AnimationFolder = 8,
        Static = 9,
        Album = 10,
        Event = 11,
        People = 12,
        Regular = 13,
        SlideShow = 14,
        Payload = 15,
        Sync = 16,
        Favorite = 17,
        All = 18,
    }
}
