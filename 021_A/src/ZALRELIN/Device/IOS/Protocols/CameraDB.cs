/*
 * Reads photo and video records from a local copy of the device's photo SQLite database. The
 * constructor picks SQL text by the database's major version and creates the connection. Each
 * query method first calls InitPrimaryKeys, which reads Z_PRIMARYKEY once and keeps the super
 * values of the FaceAlbum (or LegacyFaceAlbum) and Asset entities, because those numbers are
 * formatted into the join-table name of the photo and count queries. Rows come back as PhotoInfo
 * objects, whose raw date fields convert through DateTimeUtils. Callers dispose the instance to
 * close the connection; GuidFrom and ValueToGuidString normalise the uid value.
 */
using System;
using System.Reflection;
using System.Data.SQLite;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using ZALRELIN.Common;
using ZALRELIN.Common.Data;

namespace ZALRELIN.Device.IOS.Protocols
{
    internal class CameraDB : IDisposable
    {
        internal enum AssetKind : int
        {
            Photo = 0,
            Video = 1,
        }

        /// <summary>
        /// The queries below keep only rows whose saved asset type equals Camera's value, 3.
        /// </summary>
        internal enum AssetType : int
        {
            None = 0,
            MyStream = 2,
            Camera = 3,
            ShareStream = 4,
            PhotoLib = 256,
        }

		/// <summary>
		/// One row of Z_PRIMARYKEY, with fields named after the aliases in selectPrimaryKeySql;
		/// InitPrimaryKeys reads only name and super.
		/// </summary>
		class PrimaryKey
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

        /// <summary>
        /// One asset row from the photo queries, with fields named after the column aliases in
        /// InitSqls. title, addedtime and trashed are selected only when the database major version
        /// is 8 or more, so for older databases no column supplies them.
        /// </summary>
        internal class PhotoInfo
        {
            [Obfuscation]
            public int id;
            /// <summary>
            /// Kept as object; GuidFrom and ValueToGuidString turn a byte array, string or Guid
            /// held here into one form.
            /// </summary>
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
            public double addedtime;
            [Obfuscation]
            public double createdtime;
            [Obfuscation]
            public double modifiedtime;
            [Obfuscation]
            public AssetType assetype;
            [Obfuscation]
            public int thumbnailIndex;
            [Obfuscation]
            public byte[] locationdata;
            [Obfuscation]
            public int width;
            [Obfuscation]
            public int height;
            [Obfuscation]
            public int complete;
            [Obfuscation]
            public double duration;
            [Obfuscation]
            public string originfilename;
            [Obfuscation]
            public int trashed;
            
            /// <summary>
            /// Left out of XML serialization; it converts to and from createdtime through
            /// DateTimeUtils, so setting it changes the raw field that the XML form does keep.
            /// </summary>
            [XmlIgnore]
            public DateTime TimeCreated
            {
                get
                {
                    return DateTimeUtils.DateTimeFrom2001(createdtime);
                }
                set
                {
                    createdtime = DateTimeUtils.ToEpoch2001(value);
                }
            }
            
            /// <summary>
            /// Same conversion as TimeCreated, over modifiedtime.
            /// </summary>
            [XmlIgnore]
            public DateTime TimeModified
            {
                get
                {
                    return DateTimeUtils.DateTimeFrom2001(modifiedtime);
                }
                set
                {
                    modifiedtime = DateTimeUtils.ToEpoch2001(value);
                }
            }

            /// <summary>
            /// Same conversion as TimeCreated, over addedtime.
            /// </summary>
            [XmlIgnore]
            public DateTime TimeAdded
            {
                get
                {
                    return DateTimeUtils.DateTimeFrom2001(addedtime);
                }
                set
                {
                    addedtime = DateTimeUtils.ToEpoch2001(value);
                }
            }
            
            /// <summary>
            /// A plain field with no raw counterpart, left out of XML.
            /// </summary>
            [XmlIgnore]
            public DateTime TimeAccess;
        }

		/// <summary>
		/// The SQL is built first so the query fields are set before any call; the helper is
		/// created from the path without checking that the file exists, which Exists reports
		/// separately.
		/// </summary>
		public CameraDB(Version dbVersion, string dbPath)
		{
            InitSqls(dbVersion);

            this.dbVersion = dbVersion;
			this.dbPath = dbPath;

			connection = new SqliteHelper(dbPath);
		}

		/// <summary>
		/// The finalizer passes false, so it never touches the connection, a managed object that
		/// may already be finalized.
		/// </summary>
		~CameraDB()
        {
            Dispose(false);
        }

        /// <summary>
        /// Closes the connection and stops the finalizer from running later.
        /// </summary>
        public void Dispose()
        {
			Dispose(true);
			GC.SuppressFinalize(this);
        }

		private void Dispose(bool disposing)
		{
			if (disposing)
			{
                connection.Close();
			}
		}
        
		/// <summary>
		/// Checked against the file system on every read; while it is false InitPrimaryKeys loads
		/// nothing.
		/// </summary>
		public bool Exists
		{
            get
            {
                return File.Exists(dbPath);
            }
		}

        /// <summary>
        /// Returns the Z_UUID of the Z_METADATA row whose Z_VERSION is 1, through
        /// ExecuteStringScalar.
        /// </summary>
        public string GetRebuildUuid()
        {
            return QueryRebuildUuid();
        }

		private string QueryRebuildUuid()
		{
            return connection.ExecuteStringScalar(selectdbRebuildUuid);
		}

        /// <summary>
        /// Loads the primary key table the first time it runs on an existing file and caches the
        /// list, so later calls do nothing. A FaceAlbum row wins; LegacyFaceAlbum is used only when
        /// no FaceAlbum row exists. List.Find returns null when no row matches, and the field then
        /// keeps its current value, 0 by default. If the file is missing nothing is cached and the
        /// next call tries again.
        /// </summary>
        private void InitPrimaryKeys()
        {
            if (Exists && primaryKeys == null)
			{
                primaryKeys = GetPrimayKeys();
                PrimaryKey key = primaryKeys.Find(IsAlbumKey);
                if (key != null)
                {
                    albumsuper = key.super;
                }
                key = primaryKeys.Find(IsFaceAlbumKey);
                if (key != null)
                {
                    facealbumsuper = key.super;
                }
                else
                {
                    key = primaryKeys.Find(IsLegacyFaceAlbumKey);
                    if (key != null)
                    {
                        facealbumsuper = key.super;
                    }
                }
                key = primaryKeys.Find(IsAssetKey);
                if (key != null)
                {
                    assetsuper = key.super;
                }
			}
        }

        /// <summary>
        /// Names compare ordinally without case, so a row named ALBUM also matches; the three
        /// predicates below work the same way.
        /// </summary>
        private bool IsAlbumKey(PrimaryKey key)
        {
            return string.Equals(key.name, "Album", StringComparison.OrdinalIgnoreCase);
        }

        private bool IsFaceAlbumKey(PrimaryKey key)
        {
            return string.Equals(key.name, "FaceAlbum", StringComparison.OrdinalIgnoreCase);
        }

        private bool IsLegacyFaceAlbumKey(PrimaryKey key)
        {
            return string.Equals(key.name, "LegacyFaceAlbum", StringComparison.OrdinalIgnoreCase);
        }

        private bool IsAssetKey(PrimaryKey key)
        {
            return string.Equals(key.name, "Asset", StringComparison.OrdinalIgnoreCase);
        }
        
		/// <summary>
		/// Reads every row of Z_PRIMARYKEY into PrimaryKey objects.
		/// </summary>
		private List<PrimaryKey> GetPrimayKeys()
		{
			return connection.ExecuteDataList<PrimaryKey>(selectPrimaryKeySql); 
		}

		/// <summary>
		/// Chooses the version-8 text or the older one by major version, then fills {0} with
		/// facealbumsuper and {1} with assetsuper. With facealbumsuper 22 and assetsuper 27, the
		/// join reads Z_22ASSETS on assets.Z_27ASSETS. Results come newest created first.
		/// </summary>
		internal IList<PhotoInfo> QueryCameraPhotos()
		{
            InitPrimaryKeys();

            if (dbVersion.Major >= 8)
			{
                return connection.ExecuteDataList<PhotoInfo>(string.Format(selectUserCameraPhotosSqlIOS8_SE, facealbumsuper, assetsuper));
            }
            return connection.ExecuteDataList<PhotoInfo>(string.Format(selectUserCameraPhotosSql_SE, facealbumsuper, assetsuper));
        }
        
		/// <summary>
		/// Returns one row per directory that holds camera assets (saved type 3); the query uses no
		/// primary key value.
		/// </summary>
		internal IList<string> QueryCameraFolders()
		{
            InitPrimaryKeys();

			return connection.ExecuteList<string>("select min(ZDIRECTORY) as directory from ZGENERICASSET where ZSAVEDASSETTYPE = 3 group by ZDIRECTORY");
		}
		
        /// <summary>
        /// Counts rows with the same joins and filter as the list queries, formatted with the same
        /// two super values.
        /// </summary>
        internal int GetCameraPhotosCount()
		{
            InitPrimaryKeys();

            return connection.ExecuteIntScalar(string.Format(selectCameraPhotosCountSql, facealbumsuper, assetsuper));
		}

		/// <summary>
		/// Bytes go through GuidHelper.Parse, text through the Guid constructor, which throws
		/// FormatException on malformed text, and null or any other type gives Guid.Empty.
		/// </summary>
		public static Guid GuidFrom(object value)
		{
            if (value is byte[])
			{
				return GuidHelper.Parse((byte[])value);
			}
			if (value is string)
			{
				return new Guid((string)value);
			}
            if (value is Guid)
			{
				return (Guid)value;
			}
			return Guid.Empty;
		}

		/// <summary>
		/// Bytes and Guids go through GuidHelper.ToUUIDString, strings come back unchanged and
		/// unchecked, and null or any other type gives an empty string.
		/// </summary>
		public static string ValueToGuidString(object value)
		{
            if (value is byte[])
			{
				return GuidHelper.ToUUIDString(GuidHelper.Parse((byte[])value));
			}
			if (value is string)
			{
                return (string)value;
			}
			if (value is Guid)
			{
				return GuidHelper.ToUUIDString((Guid)value);
			}
			return string.Empty;
		}

        /// <summary>
        /// Builds the column list for this instance. Version 8 and later also select title, the
        /// added date and the trashed state. Dates are cast to double to match the double fields of
        /// PhotoInfo. The attribute table is left-joined, so an asset with no attribute row is
        /// still listed, with NULL in filesize, width and height.
        /// </summary>
        private void InitSqls(Version version)
        {
			if (version.Major >= 8)
			{
                selectPhotosSql = "select DISTINCT asset.Z_PK as id, ZUUID as uid, ZKIND as kind, " +
                    "ZDIRECTORY as directory, ZFILENAME as filename, ZTHUMBNAILINDEX as thumbnailindex, " +
                    "cast(ZDATECREATED as double) as createdtime, cast(ZMODIFICATIONDATE as double) as modifiedtime, " +
                    "ZSAVEDASSETTYPE as assetype, ZCOMPLETE as complete, addasset.ZORIGINALFILESIZE as filesize, " +
                    "asset.ZLOCATIONDATA as locationdata, addasset.ZORIGINALWIDTH as width, addasset.ZORIGINALHEIGHT as height, " +
                    "ZDURATION as duration, ZORIGINALFILENAME as originfilename" +
                    " , ZTITLE as title, cast(asset.ZADDEDDATE as double) as addedtime, ZTRASHEDSTATE as trashed " +
                    " from ZGENERICASSET as asset left join ZADDITIONALASSETATTRIBUTES as addasset on asset.Z_PK = addasset.ZASSET";
			}
			else
			{
				selectPhotosSql = "select DISTINCT asset.Z_PK as id, ZUUID as uid, ZKIND as kind, " +
                    "ZDIRECTORY as directory, ZFILENAME as filename, ZTHUMBNAILINDEX as thumbnailindex, " +
                    "cast(ZDATECREATED as double) as createdtime, cast(ZMODIFICATIONDATE as double) as modifiedtime, " + 
                    "ZSAVEDASSETTYPE as assetype, ZCOMPLETE as complete, addasset.ZORIGINALFILESIZE as filesize, " +
                    "asset.ZLOCATIONDATA as locationdata, addasset.ZORIGINALWIDTH as width, addasset.ZORIGINALHEIGHT as height, " +
                    "ZDURATION as duration, ZORIGINALFILENAME as originfilename " +
                    " from ZGENERICASSET as asset left join ZADDITIONALASSETATTRIBUTES as addasset on asset.Z_PK = addasset.ZASSET";
			}

            // {0} and {1} stay as placeholders for string.Format in QueryCameraPhotos; rows need a
            // file name and a saved type of 3.
            selectUserCameraPhotosSql_SE = selectPhotosSql
                + " left join Z_{0}ASSETS as assets on assets.Z_{1}ASSETS = asset.Z_PK"
                + " where asset.ZFILENAME is not null and asset.ZSAVEDASSETTYPE = 3"
                + "  " + "ORDER BY [createdtime] DESC";
            selectUserCameraPhotosSqlIOS8_SE = selectPhotosSql
                + " left join Z_{0}ASSETS as assets on assets.Z_{1}ASSETS = asset.Z_PK"
                + " where asset.ZFILENAME is not null and asset.ZSAVEDASSETTYPE = 3"
                + " " + "ORDER BY [createdtime] DESC ";
			selectCameraPhotosCountSql = "select count(*) as count "
									+ " from ZGENERICASSET as asset"
									+ " left join ZADDITIONALASSETATTRIBUTES as addasset on asset.Z_PK = addasset.ZASSET"
									+ " left join Z_{0}ASSETS as assets on assets.Z_{1}ASSETS = asset.Z_PK"
									+ " where asset.ZFILENAME is not null and asset.ZSAVEDASSETTYPE = 3";
		}

		private const string selectPhotoFieldsSql = "select DISTINCT asset.Z_PK as id, ZUUID as uid, ZKIND as kind, " +
                  "ZDIRECTORY as directory, ZFILENAME as filename, ZTHUMBNAILINDEX as thumbnailindex, " +
                  "cast(ZDATECREATED as double) as createdtime, cast(ZMODIFICATIONDATE as double) as modifiedtime, " +
                  "ZSAVEDASSETTYPE as assetype, ZCOMPLETE as complete, addasset.ZORIGINALFILESIZE as filesize, " +
                  "asset.ZLOCATIONDATA as locationdata, addasset.ZORIGINALWIDTH as width, addasset.ZORIGINALHEIGHT as height, " +
                  "ZDURATION as duration, ZORIGINALFILENAME as originfilename ";

		private const string selectPhotoFromSql = " from ZGENERICASSET as asset" +
			" left join ZADDITIONALASSETATTRIBUTES as addasset on asset.Z_PK = addasset.ZASSET";

		private string selectPhotosSql;
		private string selectUserCameraPhotosSql_SE;
		private string selectUserCameraPhotosSqlIOS8_SE;
		private string selectCameraPhotosCountSql;
		private const string selectdbRebuildUuid = "select Z_UUID from Z_METADATA where Z_VERSION = 1";
        private string selectPrimaryKeySql = "select Z_ENT as id, Z_NAME as name, Z_MAX as max, Z_SUPER as super from Z_PRIMARYKEY";

		private Version dbVersion;

        private SqliteHelper connection;
        private string dbPath;
		/// <summary>
		/// Null until InitPrimaryKeys has loaded it from an existing file; a non-null value marks
		/// that work as done.
		/// </summary>
		private List<PrimaryKey> primaryKeys;

		private int albumsuper;
		/// <summary>
		/// facealbumsuper and assetsuper become the two numbers in the join-table name of the photo
		/// and count queries.
		/// </summary>
		private int facealbumsuper;
		private int assetsuper;
	}
}
