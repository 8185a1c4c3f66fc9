namespace ZALRELIN.Device
{
    /// <summary>
    /// Kind of a browser bookmark.
    /// </summary>
    public enum BookmarkType
    {
        Folder = 0,
    }
}
