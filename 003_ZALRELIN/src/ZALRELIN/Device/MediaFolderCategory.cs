namespace ZALRELIN.Device
{
    /// <summary>
    /// Kind of a photo or video folder.
    /// </summary>
    [System.Flags]
    public enum MediaFolderCategory
    {
        None = 0,
        Camera = 1,
        Library = 2,
        Favorite = 4,
        General = 8,
        Favorites = 16,
        SystemDir = 32,
        Playlist = 64,
        Unknown = 128,
        VideoFolder = 256,
        Else = 512,
        Custom = 1024,
        Local = 2048,
        SystemCamera = 4096,
        Download = 8192,
        Others = 16384,
        Other = 32768,
        User = 65536,
        Permanent = 131072,
        Smart = 262144,
        SharedStream = 524288,
        MyStream = 1048576,
        Folder = 2097152,
        Any = 4194304,
        MyPicture = 8388608,
        Video = 16777216,
        CameraRoll = 33554432,
        Itunes = 67108864,
    }
}
