using System;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    /// <summary>
    /// Read access to a backup's photo database: the albums and the photos of an album.
    /// </summary>
    public interface IPhotoDB : IDisposable
    {
        IAlbumInfo[] GetAlbums();

        IAlbumInfo GetAlbum(int id);

        IPhotoInfo[] GetPhotos(int albumId);

        IPhotoInfo GetPhoto(int id);
    }

    public interface IAlbumInfo
    {
        int Id { get; }
        string Title { get; }
        AlbumCategory Category { get; }
        AlbumKind Kind { get; }
    }

    public interface IPhotoInfo
    {
        int Id { get; }
        string Title { get; }
        string Path { get; }
        long Size { get; }
        DateTime CreateTime { get; }
        PhotoType Type { get; }
        AlbumCategory Category { get; }
    }

    /// <summary>
    /// Where an album or photo comes from; an album reader is given the categories it keeps.
    /// </summary>
    [Flags]
    public enum AlbumCategory
    {
        None = 0,
        Library = 1,
        Camera = 2,
        Stream = 4,
        Normal = Library | Camera | Stream,
    }

    /// <summary>
    /// A real album (the camera roll, the photo library, the photo stream) holds its photos; a
    /// virtual one is a user album over them. Static and CameraRoll name the real albums as the
    /// photo and video managers ask for them.
    /// </summary>
    public enum AlbumKind
    {
        Real = 0,
        Virtual = 1,
        Static = Real,
        CameraRoll = Real,
    }

    public enum PhotoType
    {
        Photo = 0,
        Video = 1,
        JPEG = Photo,
    }

    /// <summary>
    /// ZSAVEDASSETTYPE values of the photo database.
    /// </summary>
    public enum AssetType
    {
        MyStream = 2,
        CameraRoll = 3,
        Induction = 4,
        PhotoStream = 256,
    }

    /// <summary>
    /// EXIF orientation codes (tag 274) of the turns a photo may need.
    /// </summary>
    public enum EXIFOrientation
    {
        Top = 1,
        Bottom = 3,
        Left = 6,
        Right = 8,
    }

    /// <summary>
    /// Major system versions whose photo database layouts differ.
    /// </summary>
    public enum OsVersion
    {
        Ios5Major = 5,
        Ios6Major = 6,
        Ios7Major = 7,
        Ios8Major = 8,
    }
}
