/*
 * Gives access to the photo database of a backup, covering counts, sizes, albums, photos and
 * primary-key lookup. Most operations come in two forms, one opening its own access and one taking
 * a SqliteHelper from GetSqliteHelper, so several calls can share one helper. Albums and photos
 * can be looked up by int id or by byte array id. To add a photo, call CreateNewId first and then
 * pass that id to AddPhoto.
 */
using ZALRELIN.Device.iTunesBackupDevice.Serialization;
using ZALRELIN.Common.Data;

namespace ZALRELIN.Device.iTunesBackupDevice.SmartPhone
{
    public interface IPhotoDao
    {
        // 由于数据库都是依据Connection来打开的，所以这里提供数据库信息：
        string DBPath { get; }

        SqliteHelper GetSqliteHelper();

        /// <summary>
        /// 获取照片数量
        /// </summary>
        bool GetPhotoCount(out int count);

        bool GetPhotoCount(out int count, SqliteHelper sqliteHelper);

        bool GetPhotoSize(out long size);

        bool GetPhotoSize(out long size, SqliteHelper sqliteHelper);

        IAlbumInfo[] GetAlbums();

        /// <summary>
        /// The overload without a helper returns IAlbumInfo[], while this one returns the concrete
        /// AlbumInfo5[].
        /// </summary>
        AlbumInfo5[] GetAlbums(SqliteHelper sqliteHelper);

        AlbumInfo5 GetAlbum(int id);

        AlbumInfo5 GetAlbum(int id, SqliteHelper sqliteHelper);

        AlbumInfo5 GetAlbum(byte[] id);

        AlbumInfo5 GetAlbum(byte[] id, SqliteHelper sqliteHelper);

        bool EditAlbum(int albumId, string title);

        bool EditAlbum(int albumId, string title, SqliteHelper sqliteHelper);

        bool DeleteAlbum(int albumId, SqliteHelper sqliteHelper);

        bool DeleteAlbum(int albumId);

        /// <summary>
        /// Album creation, membership changes, photo addition and photo deletion are offered only
        /// in the helper-taking form.
        /// </summary>
        bool AddAlbum(string title, out AlbumInfo5 album, SqliteHelper sqliteHelper);

        bool AddPhotoToAlbum(int photoId, int albumId, SqliteHelper sqliteHelper);

        bool RemovePhotoFromAlbum(int photoId, int albumId, SqliteHelper sqliteHelper);

        bool CreateNewId(out int photoId);

        bool AddPhoto(int id, out PhotoInfo5 photo, SqliteHelper sqliteHelper);

        bool DeletePhoto(int id, SqliteHelper sqliteHelper);

        PhotoInfo5[] GetPhotos(int albumId);

        PhotoInfo5[] GetPhotos(int albumId, SqliteHelper sqliteHelper);

        PhotoInfo5[] GetPhotos(AssetType assetType, SqliteHelper sqliteHelper);
        PhotoInfo5 GetPhoto(int id);
        PhotoInfo5 GetPhoto(byte[] id);
        PhotoInfo5 GetPhoto(int id, SqliteHelper sqliteHelper);
        PhotoInfo5 GetPhoto(byte[] id, SqliteHelper sqliteHelper);
        PrimaryKey GetPrimaryKeyByName(string name, SqliteHelper sqliteHelper);
    }
}
