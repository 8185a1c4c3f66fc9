namespace ZALRELIN.Device
{
    /// <summary>
    /// Kind of a browser bookmark, as the phone's bookmark database stores it (type 0 a bookmark,
    /// 1 a folder).
    /// </summary>
    public enum BookmarkType
    {
        Bookmark = 0,
        Folder = 1,
    }
}
