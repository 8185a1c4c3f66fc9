/*
 * Reads a photo library SQLite database and turns its album and asset rows into the caller's
 * folder, favorite-folder and photo records. The public Get methods run queries through one shared
 * SqliteHelper connection. Each row is mapped onto the small AlbumInfo or PhotoInfo classes, whose
 * Fill overloads build the caller's record types. The device Version picks between query variants:
 * from major version 8 on, only rows with ZTRASHEDSTATE 0 are listed and ZUUID is matched as an
 * upper-case string instead of bytes. Per-album and camera queries need entity numbers from
 * Z_PRIMARYKEY, which InitPrimaryKeys loads on first use and caches in fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Data;
using System.Data.SQLite;
using System.Reflection;
using ZALRELIN.Device.IOS;
using ZALRELIN.Common;
using ZALRELIN.Common.Data;
using WUL.Localization;

namespace ZALRELIN.Device.iTunesBackup.Photos
{
    /// <summary>
    /// Implements IPhotoDB over one database file given at construction; the connection lives until
    /// Dispose is called.
    /// </summary>
    internal class PhotoDB : IPhotoDB, IDisposable
    {
        /// <summary>
        /// Opened in the constructor with Ticks date format and Unspecified kind, and closed only
        /// by Dispose(true).
        /// </summary>
        private SqliteHelper connection;
        private string dbPath;
        /// <summary>
        /// Stays null until InitPrimaryKeys has run against an existing file; once set, the three
        /// super fields below have been read and are not reloaded.
        /// </summary>
        private List<PrimaryKey> primaryKeys;
        /// <summary>
        /// These stay 0 when the matching entity row is missing, so a formatted join then names
        /// Z_0ASSETS and Z_0ALBUMS.
        /// </summary>
        private int albumsuper;
        private int facealbumsuper;
        private int assetsuper;
        /// <summary>
        /// Major version 8 or higher selects the filtered album and camera queries and the string
        /// form of ZUUID in GetPhoto.
        /// </summary>
        Version version;
        /// <summary>
        /// The connection is opened without checking Exists; only InitPrimaryKeys consults the
        /// file's presence.
        /// </summary>
        public PhotoDB(Version version, string dbPath)
        {
            this.version = version;
            this.dbPath = dbPath;
            InitSqls();
            connection = new SqliteHelper(dbPath, SQLiteDateFormats.Ticks, DateTimeKind.Unspecified);
        }
        /// <summary>
        /// Dispose(false) does nothing, so the connection is closed only through an explicit
        /// Dispose call.
        /// </summary>
        ~PhotoDB()
        {
            Dispose(false);
        }

        #region IDisposable 成员

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Only the disposing path touches the connection, so the finalizer path uses no other
        /// managed object.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                connection.Close();
            }
        }
        #endregion

        #region database fields
        /// <summary>
        /// One Z_PRIMARYKEY row; selectPrimaryKeySql aliases its columns to exactly these field
        /// names.
        /// </summary>
        private class PrimaryKey
        {
            [Obfuscation]
            public int id;
            [Obfuscation]
            public string name;
            [Obfuscation]
            public int super;
            [Obfuscation]
            public int max;
        }
        #endregion

        /// <summary>
        /// Returns early without caching when the file is missing, so a later call tries again. The
        /// face album number prefers a FaceAlbum row and falls back to LegacyFaceAlbum. Any name
        /// not found leaves its field at 0.
        /// </summary>
        private void InitPrimaryKeys()
        {
            if (!Exists || primaryKeys != null)
                return;
            this.primaryKeys = GetPrimayKeys();
            PrimaryKey key = primaryKeys.Find(IsAlbumKey);
            if (key != null)
                this.albumsuper = key.super;
            key = primaryKeys.Find(IsFaceAlbumKey);
            if (key != null)
                this.facealbumsuper = key.super;
            else
            {
                key = primaryKeys.Find(IsLegacyFaceAlbumKey);
                if (key != null)
                    this.facealbumsuper = key.super;
            }
            key = primaryKeys.Find(IsAssetKey);
            if (key != null)
                this.assetsuper = key.super;
        }
        /// <summary>
        /// Names are compared ignoring case under the current culture, so a row named "ALBUM" also
        /// matches.
        /// </summary>
        private bool IsAlbumKey(PrimaryKey key)
        {
            return string.Equals(key.name, "Album", StringComparison.CurrentCultureIgnoreCase);
        }
        private bool IsFaceAlbumKey(PrimaryKey key)
        {
            return string.Equals(key.name, "FaceAlbum", StringComparison.CurrentCultureIgnoreCase);
        }
        private bool IsLegacyFaceAlbumKey(PrimaryKey key)
        {
            return string.Equals(key.name, "LegacyFaceAlbum", StringComparison.CurrentCultureIgnoreCase);
        }
        private bool IsAssetKey(PrimaryKey key)
        {
            return string.Equals(key.name, "Asset", StringComparison.CurrentCultureIgnoreCase);
        }
        /// <summary>
        /// Checked against the file system on every read.
        /// </summary>
        public bool Exists
        {
            get
            {
                return File.Exists(this.dbPath);
            }
        }
        /// <summary>
        /// Id of the Photo Library folder that GetAlbums adds when the database lists no PhotoLib
        /// album.
        /// </summary>
        const int PHOTOLIB_ID = -1;
        const string selectPrimaryKeySql = "select Z_ENT as id, Z_NAME as name, Z_MAX as max, Z_SUPER as super from Z_PRIMARYKEY";
        /// <summary>
        /// Counts every ZGENERICASSET row, with no filter on asset type or trashed state.
        /// </summary>
        const string selectPhotoCountSql = "select count(*) as count from ZGENERICASSET";

        const string selectAlbumFieldsSql = "select album.Z_PK as id, album.ZUUID as uid, album.ZKIND as kind, album.ZCACHEDCOUNT as photocount, album.ZTITLE as title, album.ZKEYASSET as keyphoto, asset.ZUUID as keyphotouid";
        /// <summary>
        /// The left join keeps albums that have no key asset; their keyphotouid is null and Fill
        /// turns it into Guid.Empty.
        /// </summary>
        const string selectAlbumsSql = "select album.Z_PK as id, album.ZUUID as uid, album.ZKIND as kind, album.ZCACHEDCOUNT as photocount, album.ZTITLE as title, album.ZKEYASSET as keyphoto, asset.ZUUID as keyphotouid from ZGENERICALBUM as album left join ZGENERICASSET as asset on album.ZKEYASSET=asset.Z_PK";
        /// <summary>
        /// Same as selectAlbumsSql but keeps only albums whose ZTRASHEDSTATE is 0; QueryAlbums uses
        /// it for major version 8 and up.
        /// </summary>
        const string selectIOS8AlbumsSql = "select album.Z_PK as id, album.ZUUID as uid, album.ZKIND as kind, album.ZCACHEDCOUNT as photocount, album.ZTITLE as title, album.ZKEYASSET as keyphoto, asset.ZUUID as keyphotouid from ZGENERICALBUM as album left join ZGENERICASSET as asset on album.ZKEYASSET=asset.Z_PK where album.ZTRASHEDSTATE = 0";

        const string selectPhotoFieldsSql = "select asset.Z_PK as id, ZUUID as uid, ZKIND as kind, ZDIRECTORY as directory, ZFILENAME as filename, ZTHUMBNAILINDEX as thumbnailindex, ROUND(asset.ZDATECREATED) as createdtime, ROUND(asset.ZMODIFICATIONDATE) as modifiedtime,  ZSAVEDASSETTYPE as assetype, ZCOMPLETE as complete, addasset.ZORIGINALFILESIZE as filesize, asset.ZLOCATIONDATA as locationdata, addasset.ZORIGINALWIDTH as width, addasset.ZORIGINALHEIGHT as height, ZDURATION as duration";
        const string selectPhotoFromSql = " from ZGENERICASSET as asset left join ZADDITIONALASSETATTRIBUTES as addasset on asset.Z_PK = addasset.ZASSET";
        const string selectPhotosSql = "select asset.Z_PK as id, ZUUID as uid, ZKIND as kind, ZDIRECTORY as directory, ZFILENAME as filename, ZTHUMBNAILINDEX as thumbnailindex, ROUND(asset.ZDATECREATED) as createdtime, ROUND(asset.ZMODIFICATIONDATE) as modifiedtime,  ZSAVEDASSETTYPE as assetype, ZCOMPLETE as complete, addasset.ZORIGINALFILESIZE as filesize, asset.ZLOCATIONDATA as locationdata, addasset.ZORIGINALWIDTH as width, addasset.ZORIGINALHEIGHT as height, ZDURATION as duration from ZGENERICASSET as asset left join ZADDITIONALASSETATTRIBUTES as addasset on asset.Z_PK = addasset.ZASSET";
        const string selectAlbumPhotosSql = "select asset.Z_PK as id, ZUUID as uid, ZKIND as kind, ZDIRECTORY as directory, ZFILENAME as filename, ZTHUMBNAILINDEX as thumbnailindex, ROUND(asset.ZDATECREATED) as createdtime, ROUND(asset.ZMODIFICATIONDATE) as modifiedtime,  ZSAVEDASSETTYPE as assetype, ZCOMPLETE as complete, addasset.ZORIGINALFILESIZE as filesize, asset.ZLOCATIONDATA as locationdata, addasset.ZORIGINALWIDTH as width, addasset.ZORIGINALHEIGHT as height, ZDURATION as duration from ZGENERICASSET as asset left join ZADDITIONALASSETATTRIBUTES as addasset on asset.Z_PK = addasset.ZASSET where asset.ZSAVEDASSETTYPE = @savedassettype order by asset.Z_PK ASC";
        const string selectPhotoByZUUIDSql = "select asset.Z_PK as id, ZUUID as uid, ZKIND as kind, ZDIRECTORY as directory, ZFILENAME as filename, ZTHUMBNAILINDEX as thumbnailindex, ROUND(asset.ZDATECREATED) as createdtime, ROUND(asset.ZMODIFICATIONDATE) as modifiedtime,  ZSAVEDASSETTYPE as assetype, ZCOMPLETE as complete, addasset.ZORIGINALFILESIZE as filesize, asset.ZLOCATIONDATA as locationdata, addasset.ZORIGINALWIDTH as width, addasset.ZORIGINALHEIGHT as height, ZDURATION as duration from ZGENERICASSET as asset left join ZADDITIONALASSETATTRIBUTES as addasset on asset.Z_PK = addasset.ZASSET where [ZUUID] = @id";

        private readonly Guid LIBPHOTO_STARTUID = new Guid("00000000-0000-0000-0000-000000000200");

        const string selectUserAlbumPhotosSql = "select asset.Z_PK as id, ZUUID as uid, ZKIND as kind, ZDIRECTORY as directory, ZFILENAME as filename, ZTHUMBNAILINDEX as thumbnailindex, ROUND(asset.ZDATECREATED) as createdtime, ROUND(asset.ZMODIFICATIONDATE) as modifiedtime,  ZSAVEDASSETTYPE as assetype, ZCOMPLETE as complete, addasset.ZORIGINALFILESIZE as filesize, asset.ZLOCATIONDATA as locationdata, addasset.ZORIGINALWIDTH as width, addasset.ZORIGINALHEIGHT as height, ZDURATION as duration from ZGENERICASSET as asset left join ZADDITIONALASSETATTRIBUTES as addasset on asset.Z_PK = addasset.ZASSET left join Z_{0}ASSETS as assets on assets.Z_{1}ASSETS = asset.Z_PK where assets.Z_{0}ALBUMS = @id order by asset.Z_PK ASC ";
        private string selectUserCameraPhotosSql_SE;
        private string selectUserCameraPhotosSqlIOS8_SE;
        /// <summary>
        /// Builds the camera query templates, which use the same {0}/{1} placeholders as
        /// selectUserAlbumPhotosSql. They select assets with ZSAVEDASSETTYPE 0, 1, 3 or 6 and a
        /// file name, or rows with an import session. "group by asset.Z_PK" collapses rows repeated
        /// by the join, and results are ordered by ZSORTTOKEN.
        /// </summary>
        private void InitSqls()
        {
            selectUserCameraPhotosSql_SE = "select asset.Z_PK as id, ZUUID as uid, ZKIND as kind, ZDIRECTORY as directory, ZFILENAME as filename, ZTHUMBNAILINDEX as thumbnailindex, ROUND(asset.ZDATECREATED) as createdtime, ROUND(asset.ZMODIFICATIONDATE) as modifiedtime,  ZSAVEDASSETTYPE as assetype, ZCOMPLETE as complete, addasset.ZORIGINALFILESIZE as filesize, asset.ZLOCATIONDATA as locationdata, addasset.ZORIGINALWIDTH as width, addasset.ZORIGINALHEIGHT as height, ZDURATION as duration from ZGENERICASSET as asset left join ZADDITIONALASSETATTRIBUTES as addasset on asset.Z_PK = addasset.ZASSET left join Z_{0}ASSETS as assets on assets.Z_{1}ASSETS = asset.Z_PK where ZFILENAME is not null and (asset.ZSAVEDASSETTYPE = 3 or asset.ZSAVEDASSETTYPE = 6 or asset.ZSAVEDASSETTYPE = 1 or asset.ZSAVEDASSETTYPE = 0) or  addasset.ZIMPORTSESSIONID is not null group by asset.Z_PK order by asset.ZSORTTOKEN ASC";
            // Same as the template above, plus a ZTRASHEDSTATE = 0 condition, used from major
            // version 8 on.
            selectUserCameraPhotosSqlIOS8_SE = "select asset.Z_PK as id, ZUUID as uid, ZKIND as kind, ZDIRECTORY as directory, ZFILENAME as filename, ZTHUMBNAILINDEX as thumbnailindex, ROUND(asset.ZDATECREATED) as createdtime, ROUND(asset.ZMODIFICATIONDATE) as modifiedtime,  ZSAVEDASSETTYPE as assetype, ZCOMPLETE as complete, addasset.ZORIGINALFILESIZE as filesize, asset.ZLOCATIONDATA as locationdata, addasset.ZORIGINALWIDTH as width, addasset.ZORIGINALHEIGHT as height, ZDURATION as duration from ZGENERICASSET as asset left join ZADDITIONALASSETATTRIBUTES as addasset on asset.Z_PK = addasset.ZASSET left join Z_{0}ASSETS as assets on assets.Z_{1}ASSETS = asset.Z_PK where ZFILENAME is not null and ZTRASHEDSTATE = 0  and (asset.ZSAVEDASSETTYPE = 3 or asset.ZSAVEDASSETTYPE = 6 or asset.ZSAVEDASSETTYPE = 1 or asset.ZSAVEDASSETTYPE = 0) or  addasset.ZIMPORTSESSIONID is not null group by asset.Z_PK order by asset.ZSORTTOKEN ASC";
        }
        /// <summary>
        /// Uid given to the Photo Library folder that GetAlbums adds itself; CameraAlbumGUID plays
        /// the same part for the added Camera Roll folder with id -2.
        /// </summary>
        private readonly Guid LIBALBUM_GUID = new Guid("00000000-0000-0000-0000-000000000064");
        private readonly Guid CameraAlbumGUID = new Guid("00000000-0000-0000-0000-000000000063");
        #region other methods
        /// <summary>
        /// ZKIND values the Fill overloads switch on; any value not listed falls to their default
        /// branch.
        /// </summary>
        enum AlbumKind
        {
            Unknown = -1,
            None = 0,
            User = 2,
            Face = 15,
            Camera = 1000,
            Generic = 1550,
            Event = 1551,
            MyStream = 1500,
            SharedStream = 1505,
            PhotoLib = 1552
        }
        enum AssetKind
        {
            Photo = 0,
            Video = 1
        }
        /// <summary>
        /// ZSAVEDASSETTYPE values; PhotoLib equals the 256 that QueryPhotos binds for library
        /// folders.
        /// </summary>
        enum AssetType
        {
            None = 0,
            MyStream = 2,
            Camera = 3,
            ShareStream = 4,
            PhotoLib = 256
        }
        /// <summary>
        /// One album row. uid and keyphotouid are kept as object because ValueToGuid accepts bytes,
        /// strings or Guids.
        /// </summary>
        class AlbumInfo
        {
            [Obfuscation]
            public int id;
            [Obfuscation]
            public object uid;

            [Obfuscation]
            public AlbumKind kind;

            [Obfuscation]
            public string title;

            [Obfuscation]
            public int photocount;

            [Obfuscation]
            public int keyphoto;
            [Obfuscation]
            public object keyphotouid;

            /// <summary>
            /// Camera, SharedStream, MyStream and PhotoLib albums become Real folders. All other
            /// kinds become Virtual with category None, which GetAlbums drops. Camera and MyStream
            /// titles are replaced with localized text.
            /// </summary>
            public void Fill(PhotoFolder.FolderRecord record)
            {
                record.id = id;
                record.uid = ValueToGuid(uid);
                record.title = title;
                record.keyPhotoId = ValueToGuid(keyphotouid);
                switch (kind)
                {
                    case AlbumKind.Camera:
                        record.category = MediaFolderCategory.Camera;
                        record.albumType = AlbumType.Real;
                        record.title = ML.GetText("INF_PhotoCameraRoll", "Camera Roll");
                        break;
                    case AlbumKind.SharedStream:
                        record.category = MediaFolderCategory.SharedStream;
                        record.albumType = AlbumType.Real;
                        break;
                    case AlbumKind.MyStream:
                        record.category = MediaFolderCategory.MyStream;
                        record.albumType = AlbumType.Real;
                        record.title = ML.GetText("INF_PhotoStream", "My Photo Stream");
                        break;
                    case AlbumKind.PhotoLib:
                        // The library folder carries id 0 whatever its row key is.
                        record.id = 0;
                        record.category = MediaFolderCategory.Folder;
                        record.albumType = AlbumType.Real;
                        break;
                    default:
                        record.albumType = AlbumType.Virtual;
                        record.category = MediaFolderCategory.None;
                        break;
                }
            }
            /// <summary>
            /// This is the opposite split to the PhotoFolder overload. Generic, Event, Face and
            /// User albums become Virtual folders with a matching subclass. Every other kind is
            /// marked Real, and GetFavoriteAlbums drops those.
            /// </summary>
            public void Fill(FavoriteFolder.FolderRecord record)
            {
                record.id = id;
                record.uid = ValueToGuid(uid);
                record.title = title;
                record.keyPhotoId = ValueToGuid(keyphotouid);
                switch (kind)
                {
                    case AlbumKind.Generic:
                        record.category = MediaFolderCategory.Folder;
                        record.subClass = FavoriteSubClass.Album;
                        record.albumType = AlbumType.Virtual;
                        break;
                    case AlbumKind.Event:
                        record.category = MediaFolderCategory.Folder;
                        record.subClass = FavoriteSubClass.Event;
                        record.albumType = AlbumType.Virtual;
                        break;
                    case AlbumKind.Face:
                        record.category = MediaFolderCategory.Folder;
                        record.subClass = FavoriteSubClass.People;
                        record.albumType = AlbumType.Virtual;
                        break;
                    case AlbumKind.User:
                        record.category = MediaFolderCategory.Folder;
                        record.subClass = FavoriteSubClass.None;
                        record.albumType = AlbumType.Virtual;
                        break;
                    default:
                        record.albumType = AlbumType.Real;
                        record.category = MediaFolderCategory.None;
                        record.subClass = FavoriteSubClass.None;
                        break;
                }
            }
        }
        /// <summary>
        /// One asset row joined with its additional attributes; the asset queries select no title
        /// column, so title is left unset by them.
        /// </summary>
        class PhotoInfo
        {
            [Obfuscation]
            public int id;

            [Obfuscation]
            public object uid;
            [Obfuscation]
            public string title;

            [Obfuscation]
            public string filename;

            [Obfuscation]
            public string directory;

            [Obfuscation]
            public long filesize;

            [Obfuscation]
            public AssetKind kind;

            [Obfuscation]
            public double createdtime;

            [Obfuscation]
            public double modifiedtime;

            [Obfuscation]
            public AssetType assetype;

            [Obfuscation]
            public int thumbnailIndex;

            [Obfuscation]
            public Byte[] locationdata;

            [Obfuscation]
            public int width;
            [Obfuscation]
            public int height;

            [Obfuscation]
            public int complete;

            [Obfuscation]
            public double duration;

            /// <summary>
            /// When there is a file name, the title falls back to its stem, and the path joins the
            /// directory and file name with Unix separators. For example, "IMG_0001.JPG" gives
            /// title "IMG_0001" and extension "JPG", with the dot trimmed.
            /// </summary>
            public void Fill(Photo.PhotoRecord record)
            {
                record.id = id;
                record.uid = ValueToGuid(uid);
                record.title = title;
                record.filename = filename;
                if (!string.IsNullOrEmpty(filename))
                {
                    if (string.IsNullOrEmpty(record.title))
                    {
                        record.title = Path.GetFileNameWithoutExtension(filename);
                    }
                    record.path = UnixPath.Combine(directory, filename);
                    record.extension = Path.GetExtension(filename).TrimStart(new char[] { '.' });
                }
                // The SQL already rounds both times to whole numbers before they are converted
                // here.
                record.addedTime = IOSUtils.DateTimeFrom2001(this.createdtime);
                record.modifiedTime = IOSUtils.DateTimeFrom2001(this.modifiedtime);
                record.filesize = this.filesize;
                record.thumbnailindex = this.thumbnailIndex;
                record.resolution = new Size(width, height);
                record.duration = this.duration;
                // Only a 16-byte blob is read, as two doubles at offsets 0 and 8. Anything else,
                // including null, sets both coordinates to PositiveInfinity.
                if (this.locationdata != null && this.locationdata.Length == 16)
                {
                    record.latitude = BitConverter.ToDouble(locationdata, 0);
                    record.longitude = BitConverter.ToDouble(locationdata, 8);
                }
                else
                {
                    record.latitude = Double.PositiveInfinity;
                    record.longitude = Double.PositiveInfinity;
                }
                // A kind other than 0 or 1 leaves mediaType as the record had it.
                switch (kind)
                {
                    case AssetKind.Video:
                        record.mediaType = MediaType.Video;
                        break;
                    case AssetKind.Photo:
                        record.mediaType = MediaType.Photo;
                        break;
                }
            }

            /// <summary>
            /// A new random id is made on every call, so querying the same asset twice yields two
            /// different item ids with the same mediaId. Asset types not listed here, including
            /// None, fall back to the Folder category.
            /// </summary>
            public void Fill(FavoriteItem.ItemRecord record)
            {
                record.id = Guid.NewGuid();
                record.mediaId = ValueToGuid(uid);
                switch (assetype)
                {
                    case AssetType.PhotoLib:
                        record.category = MediaFolderCategory.Folder;
                        break;
                    case AssetType.Camera:
                        record.category = MediaFolderCategory.Camera;
                        break;
                    case AssetType.MyStream:
                        record.category = MediaFolderCategory.MyStream;
                        break;
                    case AssetType.ShareStream:
                        record.category = MediaFolderCategory.SharedStream;
                        break;
                    default:
                        record.category = MediaFolderCategory.Folder;
                        break;
                }
            }
        }
        /// <summary>
        /// Handles bytes through GuidHelper.Parse, strings through the Guid constructor, which
        /// throws on a badly formed string, and boxed Guids as they are. null, DBNull or any other
        /// type gives Guid.Empty.
        /// </summary>
        private static Guid ValueToGuid(object value)
        {
            if (value is byte[])
                return GuidHelper.Parse((byte[])value);
            if (value is string)
                return new Guid((string)value);
            if (value is Guid)
                return (Guid)value;
            return Guid.Empty;
        }
        #endregion

        /// <summary>
        /// Returns the total from selectPhotoCountSql as an int.
        /// </summary>
        public int GetPhotoCount()
        {
            return connection.ExecuteIntScalar(selectPhotoCountSql);
        }

        /// <summary>
        /// Only Real folders are kept, and the Camera and PhotoLib records are remembered. When
        /// either is missing, a placeholder is inserted at the front. With neither in the database,
        /// the library goes in at 0 and the camera is then inserted at 0. The result then starts
        /// [Camera Roll (-2), Photo Library (-1), ...].
        /// </summary>
        public System.Collections.Generic.IList<PhotoFolder.FolderRecord> GetAlbums()
        {
            List<PhotoFolder.FolderRecord> records = new List<PhotoFolder.FolderRecord>();
            PhotoFolder.FolderRecord player =null;
            PhotoFolder.FolderRecord allPhotoPlayer =null;
            IList<AlbumInfo> infos = QueryAlbums();
            foreach (AlbumInfo info in infos)
            {
                PhotoFolder.FolderRecord record = new PhotoFolder.FolderRecord();
                info.Fill(record);

                if(record.albumType == AlbumType.Real)
                    records.Add(record);

                switch(info.kind)
                {
                    case AlbumKind.Camera:
                        player = record;
                        break;
                    case AlbumKind.PhotoLib:
                        // A PhotoLib album stored without a title gets the localized default name.
                        if(string.IsNullOrEmpty(record.title))
                        {
                            record.title = ML.GetText("INF_PhotoLibrary", "Photo Library");
                        }
                        allPhotoPlayer = record;
                        break;
                }
            }
            if (allPhotoPlayer == null)
            {
                allPhotoPlayer = new PhotoFolder.FolderRecord(PHOTOLIB_ID, LIBALBUM_GUID,
ML.GetText("INF_PhotoLibrary", "Photo Library"), MediaFolderCategory.Folder, AlbumType.Real);
                // With a camera folder found, the library is placed at index 1; records is not
                // empty here, because Fill marks Camera albums Real.
                if (player != null)
                    records.Insert(1, allPhotoPlayer);
                else
                    records.Insert(0, allPhotoPlayer);

            }
            if (player == null)
            {
                player = new PhotoFolder.FolderRecord(-2, CameraAlbumGUID,
ML.GetText("INF_PhotoCameraRoll", "Camera Roll"), MediaFolderCategory.Camera, AlbumType.Real);
                records.Insert(0, player);
            }
            return records;
        }
        /// <summary>
        /// Runs the album query again and keeps only the Virtual folders, the ones GetAlbums leaves
        /// out.
        /// </summary>
        public System.Collections.Generic.IList<FavoriteFolder.FolderRecord> GetFavoriteAlbums()
        {
            List<FavoriteFolder.FolderRecord> records = new List<FavoriteFolder.FolderRecord>();
            IList<AlbumInfo> infos = QueryAlbums();
            foreach (AlbumInfo info in infos)
            {
                FavoriteFolder.FolderRecord record = new FavoriteFolder.FolderRecord();
                info.Fill(record);

                if (record.albumType == AlbumType.Virtual)
                    records.Add(record);
            }
            return records;
        }

        /// <summary>
        /// Each queried row becomes one PhotoRecord, in query order; an empty query gives an empty
        /// list.
        /// </summary>
        public System.Collections.Generic.IList<Photo.PhotoRecord> GetPhotos(PhotoFolder folder)
        {
            List<Photo.PhotoRecord> recods = new List<Photo.PhotoRecord>();
            IList<PhotoInfo> infos = QueryPhotos(folder);
            foreach (PhotoInfo info in infos)
            {
                Photo.PhotoRecord record = new Photo.PhotoRecord();
                info.Fill(record);
                recods.Add(record);
            }
            return recods;
        }

        /// <summary>
        /// Favorite folders always query by album id, through QueryPhotos(int).
        /// </summary>
        public System.Collections.Generic.IList<FavoriteItem.ItemRecord> GetPhotos(FavoriteFolder folder)
        {
            List<FavoriteItem.ItemRecord> recods = new List<FavoriteItem.ItemRecord>();
            IList<PhotoInfo> infos = QueryPhotos(folder);
            foreach (PhotoInfo info in infos)
            {
                FavoriteItem.ItemRecord record = new FavoriteItem.ItemRecord();
                info.Fill(record);
                recods.Add(record);
            }
            return recods;
        }

        /// <summary>
        /// From major version 8 on, the uid is matched as its upper-case string form; earlier
        /// versions match the bytes from GuidHelper.GetBytes. Only the first matching row is used,
        /// and null comes back when there is none.
        /// </summary>
        public Photo.PhotoRecord GetPhoto(Guid uid)
        {
            object value;
            if (version.Major >= 8)
            {
                value = uid.ToString().ToUpper();
            }
            else
            {
                value = GuidHelper.GetBytes(uid);
            }
            List<PhotoInfo>  infos = connection.ExecuteDataList<PhotoInfo>(selectPhotoByZUUIDSql, new SQLiteParameter("@id", value));
            if (infos != null && infos.Count > 0)
            {
                Photo.PhotoRecord record = new Photo.PhotoRecord();
                infos[0].Fill(record);
                return record;
            }
            return null;
        }
        /// <summary>
        /// Chooses the album query by version; both variants return every album kind, and the
        /// callers filter by the kind mapped in Fill.
        /// </summary>
        private IList<AlbumInfo> QueryAlbums()
        {
            if (version.Major >= 8)
                return connection.ExecuteDataList<AlbumInfo>(selectIOS8AlbumsSql);
            return connection.ExecuteDataList<AlbumInfo>(selectAlbumsSql);
        }
        /// <summary>
        /// Library folders select assets of type 256, and folders of category None select type 0.
        /// Camera folders use the camera query, and any other category is read as an album through
        /// folder.IntId.
        /// </summary>
        private IList<PhotoInfo> QueryPhotos(PhotoFolder folder)
        {
            switch (folder.Category)
            {
                case MediaFolderCategory.Folder:
                    return connection.ExecuteDataList<PhotoInfo>(selectAlbumPhotosSql, new SQLiteParameter("@savedassettype", 256));
                case MediaFolderCategory.None:
                    // The cast to object makes 0 bind as the parameter value; a bare 0 literal
                    // converts to DbType and would pick the type-only constructor instead.
                    return connection.ExecuteDataList<PhotoInfo>(selectAlbumPhotosSql, new SQLiteParameter("@savedassettype", (object)0));
                case MediaFolderCategory.Camera:
                    return QueryCameraPhotos();
                default:
                    return QueryPhotos(folder.IntId);
            }
        }
        /// <summary>
        /// InitPrimaryKeys must run before the format, or the table names are built from zeros.
        /// </summary>
        private IList<PhotoInfo> QueryPhotos(int albumId)
        {
            InitPrimaryKeys();
            return connection.ExecuteDataList<PhotoInfo>(string.Format(selectUserAlbumPhotosSql, facealbumsuper, assetsuper),
                new SQLiteParameter("@id", albumId));
        }
        private IList<PhotoInfo> QueryPhotos(FavoriteFolder folder)
        {
            return QueryPhotos(folder.IntId);
        }
        /// <summary>
        /// Needs the cached entity numbers as well, then uses the template with the trashed-state
        /// filter for major version 8 and up.
        /// </summary>
        private IList<PhotoInfo> QueryCameraPhotos()
        {
            InitPrimaryKeys();
            if (version.Major >= 8)
            {
                return connection.ExecuteDataList<PhotoInfo>(string.Format(selectUserCameraPhotosSqlIOS8_SE, facealbumsuper, assetsuper));
            }
            return connection.ExecuteDataList<PhotoInfo>(string.Format(selectUserCameraPhotosSql_SE, facealbumsuper, assetsuper));
        }
        /// <summary>
        /// Reads every Z_PRIMARYKEY row; InitPrimaryKeys searches them by name.
        /// </summary>
        private List<PrimaryKey> GetPrimayKeys()
        {
            return connection.ExecuteDataList<PrimaryKey>(selectPrimaryKeySql);
        }
    }
}
