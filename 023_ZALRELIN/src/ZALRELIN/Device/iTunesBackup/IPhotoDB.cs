/*
 * Declares an error code for a damaged photo database, the read contract for a photo database, and
 * small enums for image properties, album kinds and EXIF orientation. IPhotoDB returns record
 * lists for albums, favorite albums and their photos, plus single photos by Guid.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device.iTunesBackup;
using ZALRELIN.Common;

namespace ZALRELIN.Device.iTunesBackup
{
    public enum PhotoErrorCode
    {
        PhotoDBDamaged = 0x1001,
    }
}

namespace ZALRELIN.Device.iTunesBackup.Photos
{
    interface IPhotoDB : IDisposable
    {
        /// <summary>
        /// Determines whether the photo database is exists.
        /// </summary>
        bool Exists { get; }


        int GetPhotoCount();

        /// <summary>
        /// Gets the albums.
        /// </summary>
        IList<PhotoFolder.FolderRecord> GetAlbums();

        /// <summary>
        /// Gets the favorite albums.
        /// </summary>
        IList<FavoriteFolder.FolderRecord> GetFavoriteAlbums();

        /// <summary>
        /// The two GetPhotos overloads are chosen by folder type: a PhotoFolder yields photo
        /// records, and a FavoriteFolder yields favorite item records.
        /// </summary>
        IList<Photo.PhotoRecord> GetPhotos(PhotoFolder folder);

        IList<FavoriteItem.ItemRecord> GetPhotos(FavoriteFolder folder);

        Photo.PhotoRecord GetPhoto(System.Guid uid);
    }

    enum ImagePropType
    {
        /// <summary>
        /// Values are EXIF tag numbers. Latitude, Longitude and their Ref members use GPS
        /// sub-directory numbering (1 to 4), so they overlap small numbers in the main directory.
        /// </summary>
        Orientation = 0x0112,
        DateTime = 306,
        ExifDTOrig = 36867,
        latitude = 2,
        longitude = 4,
        LatitudeRef = 1,
        LongitudeRef = 3,
    }

    enum AlbumType
    {
        Real = 0,
        Virtual = 1,
    }

    enum AlbumSubClass
    {
        Unknown = 0,
        Default = 1,
        Normal = 2,
        Face = 3,
        Event = 4,
        Library = 5,
    }

    /// <summary>
    /// Unknown takes 0 so the following members line up with EXIF orientation values 1 to 8, for
    /// example Top = 1 and Left = 6.
    /// </summary>
    enum EXIFOrientation
    {
        Unknown,
        Top, // 1
        TopFlip,
        Bottom,
        BottomFlip,
        LeftFlip,
        Left,//6
        RightFlip,
        Right,
    }
}
