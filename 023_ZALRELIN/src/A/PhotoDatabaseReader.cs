/*
 * Reads a photo-library SQLite database and turns its album and asset rows into the program's
 * album and item objects. The constructor stores the version and path, loads two query strings,
 * and opens the database through ZKK. GetAlbums picks its album query by whether the major version
 * is at least 8. The AlbumRow.CopyTo overloads set a YYG flag that AB and BB use to split the rows
 * into two lists. GetAssets picks an asset query by album category. Album-specific and all-photo
 * queries need entity numbers from Z_PRIMARYKEY, which EnsurePrimaryKeys loads and caches before
 * those queries are formatted.
 */
using A;
using DeviceConnection;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.IO;
namespace A
{
	internal class PhotoDatabaseReader : XYG, IDisposable
	{
		/// <summary>
		/// Values are matched against the ZKIND column read into AlbumRow.kind. Unnumbered members
		/// follow their predecessor: None is 0 and SyncedFaces is 1551.
		/// </summary>
		private enum AlbumKind
		{
			Invalid = -1,
			None,
			UserAlbum = 2,
			SmartAlbum = 15,
			CameraRoll = 1000,
			SyncedEvent = 1550,
			SyncedFaces,
			PhotoStream = 1500,
			SharedStream = 1505,
			SyncedAlbum = 1552
		}

		private enum AssetKind
		{
			Photo,
			Video
		}

		/// <summary>
		/// Matched against ZSAVEDASSETTYPE. Implicit values are PhotoStream = 3 and Shared = 4.
		/// </summary>
		private enum SavedAssetType
		{
			None,
			Synced = 2,
			PhotoStream,
			Shared,
			CameraRoll = 256
		}

		/// <summary>
		/// One Z_PRIMARYKEY row. The field names match the aliases in PrimaryKeyQuery.
		/// </summary>
		private class PrimaryKeyRow
		{
			public int id;

			public string name;

			public int super;

			public int max;
		}

		private class AlbumRow
		{
			public int id;

			public object uid;

			public AlbumKind kind;

			public string title;

			public int photocount;

			public int keyphoto;

			public object keyphotouid;

			/// <summary>
			/// Camera roll, shared stream, synced album and photo stream get hx = YYG.I, and AB
			/// keeps only those. Camera roll and photo stream replace the database title with a
			/// localized one, and the synced album's id is forced to 0.
			/// </summary>
			public void CopyTo(KAH.JAH album)
			{
				album.I = id;
				album.hu = PhotoDatabaseReader.ToGuid(uid);
				album.hv = title;
				album.Z = PhotoDatabaseReader.ToGuid(keyphotouid);
				switch (kind)
				{
				case AlbumKind.CameraRoll:
					album.hw = EYH.Category_Photo;
					album.hx = YYG.I;
					album.hv = BJN.I(TDH.I(10108), TDH.I(10147));
					break;
				case AlbumKind.SharedStream:
					album.hw = EYH.Category_SharedStream;
					album.hx = YYG.I;
					break;
				case AlbumKind.SyncedAlbum:
					album.I = 0;
					album.hw = EYH.Category_Media;
					album.hx = YYG.I;
					break;
				case AlbumKind.PhotoStream:
					album.hw = EYH.Category_PhotoStream;
					album.hx = YYG.I;
					album.hv = BJN.I(TDH.I(18933), TDH.I(18964));
					break;
				default:
					album.hx = YYG.Z;
					album.hw = EYH.Category_Playlist;
					break;
				}
			}

			/// <summary>
			/// This is the complementary split. Smart, user, synced-event and faces albums get hj =
			/// YYG.Z and the media category, and BB keeps only those. Every other kind becomes a
			/// YYG.I playlist.
			/// </summary>
			public void CopyTo(EAH.DAH album)
			{
				album.I = id;
				album.hg = PhotoDatabaseReader.ToGuid(uid);
				album.hh = title;
				album.AB = PhotoDatabaseReader.ToGuid(keyphotouid);
				switch (kind)
				{
				case AlbumKind.SmartAlbum:
					album.hk = EYH.Category_Media;
					album.hi = GCI.SmartAlbum;
					album.hj = YYG.Z;
					break;
				case AlbumKind.UserAlbum:
					album.hk = EYH.Category_Media;
					album.hi = GCI.Album;
					album.hj = YYG.Z;
					break;
				case AlbumKind.SyncedEvent:
					album.hk = EYH.Category_Media;
					album.hi = GCI.Event;
					album.hj = YYG.Z;
					break;
				case AlbumKind.SyncedFaces:
					album.hk = EYH.Category_Media;
					album.hi = GCI.Faces;
					album.hj = YYG.Z;
					break;
				default:
					album.hj = YYG.I;
					album.hk = EYH.Category_Playlist;
					album.hi = GCI.Album;
					break;
				}
			}
		}

		private class AssetRow
		{
			public int id;

			public object uid;

			public string title;

			public string filename;

			public string directory;

			public long filesize;

			public AssetKind kind;

			public double createdtime;

			public double modifiedtime;

			public SavedAssetType assetype;

			public int thumbnailIndex;

			public byte[] locationdata;

			public int width;

			public int height;

			public int complete;

			public double duration;

			public void CopyTo(NAH.MAH item)
			{
				item.I = id;
				item.ia = PhotoDatabaseReader.ToGuid(uid);
				item.ib = title;
				item.Z = filename;
				// Title, path and extension are derived only from a non-empty filename. For
				// example, "IMG_0001.JPG" with no title gives ib "IMG_0001" and AB "JPG", because
				// TrimStart drops the leading dot.
				if (!string.IsNullOrEmpty(filename))
				{
					if (string.IsNullOrEmpty(item.ib))
					{
						item.ib = System.IO.Path.GetFileNameWithoutExtension(filename);
					}
					item.BB = RPK.AB(directory, filename);
					item.AB = System.IO.Path.GetExtension(filename).TrimStart(new char[]
					{
						'.'
					});
				}
				// The timestamps were already rounded by ROUND in the asset select before WCH.AB
				// converts them.
				item.ie = WCH.AB(createdtime);
				item.ig = WCH.AB(modifiedtime);
				item.ic = filesize;
				item.ip = thumbnailIndex;
				item.ik = new System.Drawing.Size(width, height);
				item.ij = duration;
				// The location blob is used only when VFH.I reports 16. The first double at offset
				// 0 goes to ii and the second at offset 8 goes to ih. Otherwise both are set to
				// positive infinity.
				if (locationdata != null && VFH.I(locationdata) == 16)
				{
					item.ii = System.BitConverter.ToDouble(locationdata, 0);
					item.ih = System.BitConverter.ToDouble(locationdata, 8);
				}
				else
				{
					item.ii = double.PositiveInfinity;
					item.ih = double.PositiveInfinity;
				}
				// Kinds other than Photo and Video leave io untouched.
				switch (kind)
				{
				case AssetKind.Photo:
					item.io = ZALRELIN.Device.MediaType.Photo;
					break;
				case AssetKind.Video:
					item.io = ZALRELIN.Device.MediaType.Video;
					break;
				}
			}

			public void CopyTo(HAH.GAH item)
			{
				item.I = Guid.NewGuid();
				item.Z = PhotoDatabaseReader.ToGuid(uid);
				switch (assetype)
				{
				case SavedAssetType.CameraRoll:
					item.hq = EYH.Category_Media;
					break;
				case SavedAssetType.PhotoStream:
					item.hq = EYH.Category_Photo;
					break;
				case SavedAssetType.Synced:
					item.hq = EYH.Category_PhotoStream;
					break;
				case SavedAssetType.Shared:
					item.hq = EYH.Category_SharedStream;
					break;
				// Unlisted saved types fall back to the same media category as CameraRoll.
				default:
					item.hq = EYH.Category_Media;
					break;
				}
			}
		}

		/// <summary>
		/// Parsed at construction. libraryAlbumId and cameraRollAlbumId identify the placeholder
		/// albums that AB inserts when the database has none.
		/// </summary>
		private readonly Guid reservedAlbumId = new Guid(TDH.I(18714));

		private readonly Guid libraryAlbumId = new Guid(TDH.I(18787));

		private readonly Guid cameraRollAlbumId = new Guid(TDH.I(18860));

		private ZKK database;

		private string databasePath;

		private List<PhotoDatabaseReader.PrimaryKeyRow> primaryKeys;

		/// <summary>
		/// These hold the Z_SUPER values of matched key rows. They stay 0 until EnsurePrimaryKeys
		/// finds a matching row.
		/// </summary>
		private int baseEntity;

		private int albumEntity;

		private int assetEntity;

		private Version version;

		private const int InvalidId = -1;

		private const string PrimaryKeyQuery = "select Z_ENT as id, Z_NAME as name, Z_MAX as max, Z_SUPER as super from Z_PRIMARYKEY";

		private const string AssetCountQuery = "select count(*) as count from ZGENERICASSET";

		private string legacyAllPhotosQuery;

		private const string AlbumSelect = "select album.Z_PK as id, album.ZUUID as uid, album.ZKIND as kind, album.ZCACHEDCOUNT as photocount, album.ZTITLE as title, album.ZKEYASSET as keyphoto, asset.ZUUID as keyphotouid";

		private const string AlbumQuery = "select album.Z_PK as id, album.ZUUID as uid, album.ZKIND as kind, album.ZCACHEDCOUNT as photocount, album.ZTITLE as title, album.ZKEYASSET as keyphoto, asset.ZUUID as keyphotouid from ZGENERICALBUM as album left join ZGENERICASSET as asset on album.ZKEYASSET=asset.Z_PK";

		private const string AlbumQueryNotTrashed = "select album.Z_PK as id, album.ZUUID as uid, album.ZKIND as kind, album.ZCACHEDCOUNT as photocount, album.ZTITLE as title, album.ZKEYASSET as keyphoto, asset.ZUUID as keyphotouid from ZGENERICALBUM as album left join ZGENERICASSET as asset on album.ZKEYASSET=asset.Z_PK where album.ZTRASHEDSTATE = 0";

		private const string AssetSelect = "select asset.Z_PK as id, ZUUID as uid, ZKIND as kind, ZDIRECTORY as directory, ZFILENAME as filename, ZTHUMBNAILINDEX as thumbnailindex, ROUND(asset.ZDATECREATED) as createdtime, ROUND(asset.ZMODIFICATIONDATE) as modifiedtime,  ZSAVEDASSETTYPE as assetype, ZCOMPLETE as complete, addasset.ZORIGINALFILESIZE as filesize, asset.ZLOCATIONDATA as locationdata, addasset.ZORIGINALWIDTH as width, addasset.ZORIGINALHEIGHT as height, ZDURATION as duration";

		private const string AssetFrom = " from ZGENERICASSET as asset left join ZADDITIONALASSETATTRIBUTES as addasset on asset.Z_PK = addasset.ZASSET";

		private const string AssetQuery = "select asset.Z_PK as id, ZUUID as uid, ZKIND as kind, ZDIRECTORY as directory, ZFILENAME as filename, ZTHUMBNAILINDEX as thumbnailindex, ROUND(asset.ZDATECREATED) as createdtime, ROUND(asset.ZMODIFICATIONDATE) as modifiedtime,  ZSAVEDASSETTYPE as assetype, ZCOMPLETE as complete, addasset.ZORIGINALFILESIZE as filesize, asset.ZLOCATIONDATA as locationdata, addasset.ZORIGINALWIDTH as width, addasset.ZORIGINALHEIGHT as height, ZDURATION as duration from ZGENERICASSET as asset left join ZADDITIONALASSETATTRIBUTES as addasset on asset.Z_PK = addasset.ZASSET";

		private const string AssetsBySavedTypeQuery = "select asset.Z_PK as id, ZUUID as uid, ZKIND as kind, ZDIRECTORY as directory, ZFILENAME as filename, ZTHUMBNAILINDEX as thumbnailindex, ROUND(asset.ZDATECREATED) as createdtime, ROUND(asset.ZMODIFICATIONDATE) as modifiedtime,  ZSAVEDASSETTYPE as assetype, ZCOMPLETE as complete, addasset.ZORIGINALFILESIZE as filesize, asset.ZLOCATIONDATA as locationdata, addasset.ZORIGINALWIDTH as width, addasset.ZORIGINALHEIGHT as height, ZDURATION as duration from ZGENERICASSET as asset left join ZADDITIONALASSETATTRIBUTES as addasset on asset.Z_PK = addasset.ZASSET where asset.ZSAVEDASSETTYPE = @savedassettype order by asset.Z_PK ASC";

		private const string AssetByUuidQuery = "select asset.Z_PK as id, ZUUID as uid, ZKIND as kind, ZDIRECTORY as directory, ZFILENAME as filename, ZTHUMBNAILINDEX as thumbnailindex, ROUND(asset.ZDATECREATED) as createdtime, ROUND(asset.ZMODIFICATIONDATE) as modifiedtime,  ZSAVEDASSETTYPE as assetype, ZCOMPLETE as complete, addasset.ZORIGINALFILESIZE as filesize, asset.ZLOCATIONDATA as locationdata, addasset.ZORIGINALWIDTH as width, addasset.ZORIGINALHEIGHT as height, ZDURATION as duration from ZGENERICASSET as asset left join ZADDITIONALASSETATTRIBUTES as addasset on asset.Z_PK = addasset.ZASSET where [ZUUID] = @id";

		/// <summary>
		/// string.Format placeholders: {0} is the album entity number and {1} is the asset entity
		/// number. For example, 22 and 33 produce join table Z_22ASSETS with columns Z_22ALBUMS and
		/// Z_33ASSETS.
		/// </summary>
		private const string AlbumAssetsQuery = "select asset.Z_PK as id, ZUUID as uid, ZKIND as kind, ZDIRECTORY as directory, ZFILENAME as filename, ZTHUMBNAILINDEX as thumbnailindex, ROUND(asset.ZDATECREATED) as createdtime, ROUND(asset.ZMODIFICATIONDATE) as modifiedtime,  ZSAVEDASSETTYPE as assetype, ZCOMPLETE as complete, addasset.ZORIGINALFILESIZE as filesize, asset.ZLOCATIONDATA as locationdata, addasset.ZORIGINALWIDTH as width, addasset.ZORIGINALHEIGHT as height, ZDURATION as duration from ZGENERICASSET as asset left join ZADDITIONALASSETATTRIBUTES as addasset on asset.Z_PK = addasset.ZASSET left join Z_{0}ASSETS as assets on assets.Z_{1}ASSETS = asset.Z_PK where assets.Z_{0}ALBUMS = @id order by asset.Z_PK ASC ";

		private string allPhotosQuery;

		/// <summary>
		/// InitQueries runs before the database is opened, which uses tick-based dates with
		/// unspecified DateTimeKind.
		/// </summary>
		public PhotoDatabaseReader(Version version, string path)
		{
			this.version = version;
			this.databasePath = path;
			this.InitQueries();
			this.database = new ZKK(path, SQLiteDateFormats.Ticks, System.DateTimeKind.Unspecified);
		}

		~PhotoDatabaseReader()
		{
			this.Dispose(false);
		}

		public void Dispose()
		{
			this.Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		/// <summary>
		/// ZKK.I is called only on an explicit Dispose, not from the finalizer, because other
		/// managed objects must not be touched during finalization.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.database.I();
			}
		}

		/// <summary>
		/// Runs only while the database file exists and keys are not yet cached. If the file is
		/// missing, nothing is cached, the entities stay 0, and the next call tries again. The
		/// album entity falls back to the legacy name only when the primary name is absent. An
		/// entity with no matching row keeps its current value.
		/// </summary>
		private void EnsurePrimaryKeys()
		{
			if (this.I)
			{
				if (this.primaryKeys == null)
				{
					this.primaryKeys = this.GetPrimaryKeys();
					PhotoDatabaseReader.PrimaryKeyRow row = this.primaryKeys.Find(new System.Predicate<PhotoDatabaseReader.PrimaryKeyRow>(this.IsBaseEntity));
					if (row != null)
					{
						this.baseEntity = row.super;
					}
					row = this.primaryKeys.Find(new System.Predicate<PhotoDatabaseReader.PrimaryKeyRow>(this.IsAlbumEntity));
					if (row != null)
					{
						this.albumEntity = row.super;
					}
					else
					{
						row = this.primaryKeys.Find(new System.Predicate<PhotoDatabaseReader.PrimaryKeyRow>(this.IsLegacyAlbumEntity));
						if (row != null)
						{
							this.albumEntity = row.super;
						}
					}
					row = this.primaryKeys.Find(new System.Predicate<PhotoDatabaseReader.PrimaryKeyRow>(this.IsAssetEntity));
					if (row != null)
					{
						this.assetEntity = row.super;
					}
				}
			}
		}

		private bool IsBaseEntity(PhotoDatabaseReader.PrimaryKeyRow row)
		{
			// Names are compared ignoring case under the current culture.
			return string.Equals(row.name, TDH.I(9889), System.StringComparison.CurrentCultureIgnoreCase);
		}

		private bool IsAlbumEntity(PhotoDatabaseReader.PrimaryKeyRow row)
		{
			return string.Equals(row.name, TDH.I(9900), System.StringComparison.CurrentCultureIgnoreCase);
		}

		private bool IsLegacyAlbumEntity(PhotoDatabaseReader.PrimaryKeyRow row)
		{
			return string.Equals(row.name, TDH.I(9919), System.StringComparison.CurrentCultureIgnoreCase);
		}

		private bool IsAssetEntity(PhotoDatabaseReader.PrimaryKeyRow row)
		{
			return string.Equals(row.name, TDH.I(9950), System.StringComparison.CurrentCultureIgnoreCase);
		}

		public bool I
		{
			get
			{
				return System.IO.File.Exists(this.databasePath);
			}
		}

		public int Z()
		{
			return this.database.Z(TDH.I(9961), ZEH.I(0));
		}

		/// <summary>
		/// AB collects the YYG.I albums and remembers the camera roll and synced album. It then
		/// inserts placeholders for whichever is missing. For example, if the rows contain only a
		/// photo stream, the list starts as [PhotoStream]. The library is inserted at 0, giving
		/// [Library, PhotoStream], and the camera roll is then inserted at 0, giving [CameraRoll,
		/// Library, PhotoStream]. The placeholders use ids -1 and -2.
		/// </summary>
		public IList<KAH.JAH> AB()
		{
			List<KAH.JAH> list = new List<KAH.JAH>();
			KAH.JAH cameraRoll = null;
			KAH.JAH library = null;
			IList<PhotoDatabaseReader.AlbumRow> rows = this.GetAlbums();
			foreach (PhotoDatabaseReader.AlbumRow current in rows)
			{
				KAH.JAH album = new KAH.JAH();
				current.CopyTo(album);
				if (album.hx == YYG.I)
				{
					list.Add(album);
				}
				switch (current.kind)
				{
				case AlbumKind.CameraRoll:
					cameraRoll = album;
					break;
				case AlbumKind.SyncedAlbum:
					// A synced album with an empty title gets the same localized name as the
					// placeholder library.
					if (string.IsNullOrEmpty(album.hv))
					{
						album.hv = BJN.I(TDH.I(10048), TDH.I(10081));
					}
					library = album;
					break;
				}
			}
			if (library == null)
			{
				library = new KAH.JAH(-1, this.libraryAlbumId, BJN.I(TDH.I(10048), TDH.I(10081)), EYH.Category_Media, YYG.I);
				if (cameraRoll != null)
				{
					list.Insert(1, library);
				}
				else
				{
					list.Insert(0, library);
				}
			}
			if (cameraRoll == null)
			{
				cameraRoll = new KAH.JAH(-2, this.cameraRollAlbumId, BJN.I(TDH.I(10108), TDH.I(10147)), EYH.Category_Photo, YYG.I);
				list.Insert(0, cameraRoll);
			}
			return list;
		}

		/// <summary>
		/// Only albums flagged YYG.Z are kept, so camera roll, streams and the synced album are
		/// excluded.
		/// </summary>
		public IList<EAH.DAH> BB()
		{
			List<EAH.DAH> list = new List<EAH.DAH>();
			IList<PhotoDatabaseReader.AlbumRow> rows = this.GetAlbums();
			foreach (PhotoDatabaseReader.AlbumRow current in rows)
			{
				EAH.DAH album = new EAH.DAH();
				current.CopyTo(album);
				if (album.hj == YYG.Z)
				{
					list.Add(album);
				}
			}
			return list;
		}

		public IList<NAH.MAH> CB(KAH album)
		{
			List<NAH.MAH> list = new List<NAH.MAH>();
			IList<PhotoDatabaseReader.AssetRow> rows = this.GetAssets(album);
			foreach (PhotoDatabaseReader.AssetRow current in rows)
			{
				NAH.MAH item = new NAH.MAH();
				current.CopyTo(item);
				list.Add(item);
			}
			return list;
		}

		public IList<HAH.GAH> CB(EAH album)
		{
			List<HAH.GAH> list = new List<HAH.GAH>();
			IList<PhotoDatabaseReader.AssetRow> rows = this.GetAssets(album);
			foreach (PhotoDatabaseReader.AssetRow current in rows)
			{
				HAH.GAH item = new HAH.GAH();
				current.CopyTo(item);
				list.Add(item);
			}
			return list;
		}

		/// <summary>
		/// The key format depends on version. From 8 onward it is the Guid's upper-case string;
		/// earlier it is COK.Z(id). Only the first matching row is mapped, and null is returned
		/// when none match.
		/// </summary>
		public NAH.MAH DB(System.Guid id)
		{
			object key;
			if (this.version.Major >= 8)
			{
				key = id.ToString().ToUpper();
			}
			else
			{
				key = COK.Z(id);
			}
			IList<PhotoDatabaseReader.AssetRow> list = this.database.I<PhotoDatabaseReader.AssetRow>(TDH.I(10170), new SQLiteParameter[]
			{
				new SQLiteParameter(TDH.I(11326), key)
			});
			if (list != null && list.Count > 0)
			{
				NAH.MAH item = new NAH.MAH();
				list[0].CopyTo(item);
				return item;
			}
			return null;
		}

		private IList<PhotoDatabaseReader.AlbumRow> GetAlbums()
		{
			if (this.version.Major >= 8)
			{
				return this.database.I<PhotoDatabaseReader.AlbumRow>(TDH.I(11333), new SQLiteParameter[0]);
			}
			return this.database.I<PhotoDatabaseReader.AlbumRow>(TDH.I(11933), new SQLiteParameter[0]);
		}

		/// <summary>
		/// The Media category reads assets of saved type 256 (CameraRoll). Playlist reads saved
		/// type 0. Photo reads all photos. Any other category reads the album's own assets by NHB.
		/// </summary>
		private IList<PhotoDatabaseReader.AssetRow> GetAssets(KAH album)
		{
			switch (album.Category)
			{
			case EYH.Category_Media:
				return this.database.I<PhotoDatabaseReader.AssetRow>(TDH.I(12473), new SQLiteParameter[]
				{
					new SQLiteParameter(TDH.I(13729), 256)
				});
			case EYH.Category_Playlist:
				// The object cast is required because a literal 0 converts implicitly to any enum,
				// so without it the SQLiteParameter(string, DbType) overload would be chosen
				// instead of binding the value 0.
				return this.database.I<PhotoDatabaseReader.AssetRow>(TDH.I(12473), new SQLiteParameter[]
				{
					new SQLiteParameter(TDH.I(13729), (object)0)
				});
			case EYH.Category_Photo:
				return this.GetAllPhotos();
			default:
				return this.GetAlbumAssets(album.NHB);
			}
		}

		/// <summary>
		/// EnsurePrimaryKeys must run first, or the entity numbers formatted into the table names
		/// would still be 0.
		/// </summary>
		private IList<PhotoDatabaseReader.AssetRow> GetAlbumAssets(int albumId)
		{
			this.EnsurePrimaryKeys();
			return this.database.I<PhotoDatabaseReader.AssetRow>(string.Format(TDH.I(13760), this.albumEntity, this.assetEntity), new SQLiteParameter[]
			{
				new SQLiteParameter(TDH.I(11326), albumId)
			});
		}

		private IList<PhotoDatabaseReader.AssetRow> GetAssets(EAH album)
		{
			return this.GetAlbumAssets(album.NHB);
		}

		/// <summary>
		/// Both query variants are formatted with the same entity numbers. Only the template
		/// differs by version.
		/// </summary>
		private IList<PhotoDatabaseReader.AssetRow> GetAllPhotos()
		{
			this.EnsurePrimaryKeys();
			if (this.version.Major >= 8)
			{
				return this.database.I<PhotoDatabaseReader.AssetRow>(string.Format(this.allPhotosQuery, this.albumEntity, this.assetEntity), new SQLiteParameter[0]);
			}
			return this.database.I<PhotoDatabaseReader.AssetRow>(string.Format(this.legacyAllPhotosQuery, this.albumEntity, this.assetEntity), new SQLiteParameter[0]);
		}

		private List<PhotoDatabaseReader.PrimaryKeyRow> GetPrimaryKeys()
		{
			return this.database.I<PhotoDatabaseReader.PrimaryKeyRow>(TDH.I(15122), new SQLiteParameter[0]);
		}

		/// <summary>
		/// Three conversions are tried in order, through RFH, SFH and then UFH. Guid.Empty is
		/// returned when none applies, and callers store that value unchanged.
		/// </summary>
		private static System.Guid ToGuid(object value)
		{
			if (RFH.I(value) != null)
			{
				return COK.I(TEH.I(value));
			}
			if (SFH.I(value) != null)
			{
				return new System.Guid(TFH.I(value));
			}
			if (UFH.I(value) != null)
			{
				return (System.Guid)value;
			}
			return System.Guid.Empty;
		}

		/// <summary>
		/// Both fields start null, so this must run before GetAllPhotos formats either one.
		/// </summary>
		private void InitQueries()
		{
			this.legacyAllPhotosQuery = TDH.I(15292);
			this.allPhotosQuery = TDH.I(16980);
		}
	}
}
