/*
 * Models a device's photo albums, photos and favorites, plus a four-sided integer value type.
 * PhotoFolderList holds PhotoFolder albums, and each album owns a PhotoList of Photo items;
 * CamPhoto is a Photo whose extra media and tag members are empty. Each item keeps its data in a
 * record held in BT, and its properties read and write that record's fields. Albums and photos can
 * be refilled from BackupAlbumInfo and BackupPhotoInfo through their ND methods. Album ids come
 * from a counter in PhotoFolderList, and changes to an album's photo list are routed back to the
 * album through OnItemsChanged.
 */
using System.IO;

using ZALRELIN.Device;

namespace A
{
    /// <summary>
    /// Pairs a media item with a folder. The pair forms the two-part id, while folder id, media id
    /// and order are also kept as separate record fields for JCI and the public properties.
    /// </summary>
    internal class FavoriteItem : GTB<FavoriteItem.ItemRecord>, JCI, IObjectIdentifiable, IDeviceItem, ISyncItem
    {
        public class ItemRecord : HTB
        {
            public FavoriteItemId I;

            public int af;

            public int Z;

            public int AB;
        }

        /// <summary>
        /// Value identity of a favorite, made of two longs compared field by field. It is built as
        /// (mediaId, folderId), so the same media in two folders gives two distinct ids.
        /// </summary>
        public struct FavoriteItemId
        {
            private long first;

            private long second;

            public FavoriteItemId(long first, long second)
            {
                this.first = first;
                this.second = second;
            }

            /// <summary>
            /// Any object that isn't a FavoriteItemId, including null, is unequal. Otherwise both
            /// halves must match.
            /// </summary>
            public override bool Equals(object other)
            {
                return other is FavoriteItemId && FavoriteItemId.I((FavoriteItemId)other, this);
            }

            [System.Runtime.CompilerServices.SpecialName]
            public static bool I(FavoriteItemId left, FavoriteItemId right)
            {
                return left.first == right.first && left.second == right.second;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public static bool Z(FavoriteItemId left, FavoriteItemId right)
            {
                return !FavoriteItemId.I(left, right);
            }

            /// <summary>
            /// Mixes the two halves: second goes through I(second, 8), is XORed into first, and the
            /// result is cut to int. Example: with first 3 and second 1, 1&lt;&lt;8 | 1&gt;&gt;24
            /// gives 256, and 3 ^ 256 gives 259.
            /// </summary>
            public override int GetHashCode()
            {
                return (int)((long)this.first ^ FavoriteItemId.I(this.second, 8));
            }

            /// <summary>
            /// Reduces the shift count modulo 32, then ORs the left shift with a right shift by the
            /// remaining bits. With shift 8 the right shift is by 24.
            /// </summary>
            public static long I(long value, int shift)
            {
                shift = shift % 32;
                return value << shift | value >> 32 - shift;
            }
        }

        /// <summary>
        /// media and folder are set only through the Media and Folder properties; the constructor
        /// leaves them null.
        /// </summary>
        private ICategorizedMedia media;

        private CYH folder;

        private Favorite owner;

        /// <summary>
        /// Returns the composite id; IObjectIdentifiable.TB returns the same value boxed.
        /// </summary>
        public FavoriteItemId TB
        {
            get
            {
                return BT.I;
            }
        }

        /// <summary>
        /// Returns the media id from the record. JCI.KL boxes the same value, and HV and JCI.HV
        /// expose the folder id in the same way.
        /// </summary>
        public int KL
        {
            get
            {
                return BT.Z;
            }
        }

        object IObjectIdentifiable.TB
        {
            get
            {
                return BT.I;
            }
        }

        object JCI.HV
        {
            get
            {
                return BT.AB;
            }
        }

        public int HV
        {
            get
            {
                return BT.AB;
            }
        }

        object JCI.KL
        {
            get
            {
                return BT.Z;
            }
        }

        /// <summary>
        /// Reads and writes the order directly in the record; changing it doesn't touch the
        /// composite id.
        /// </summary>
        public int Order
        {
            get
            {
                return BT.af;
            }
            set
            {
                BT.af = value;
            }
        }

        public ICategorizedMedia Media
        {
            get
            {
                return this.media;
            }
            set
            {
                this.media = value;
            }
        }

        public CYH Folder
        {
            get
            {
                return this.folder;
            }
            set
            {
                this.folder = value;
            }
        }

        /// <summary>
        /// Puts the media id first in the id pair and the folder id second, while AB and Z also
        /// keep them singly. Example: folder 4 and media 9 give id (9, 4), HV 4 and KL 9.
        /// </summary>
        public FavoriteItem(Favorite owner, int folderId, int mediaId, int order)
        {
            FavoriteItem.ItemRecord data = new FavoriteItem.ItemRecord();
            data.I = new FavoriteItem.FavoriteItemId((long)mediaId, (long)folderId);
            data.AB = folderId;
            data.Z = mediaId;
            data.af = order;
            this.BT = data;
            this.owner = owner;
        }

        /// <summary>
        /// Sets the order to 0.
        /// </summary>
        public FavoriteItem(Favorite owner, int folderId, int mediaId) : this(owner, folderId, mediaId, 0)
        {
        }

        private void ND(int value)
        {
            this.BT.Z = value;
        }
    }

    /// <summary>
    /// List of a PhotoManager's albums. It hands out album ids from lastId and finds albums by
    /// category or by location.
    /// </summary>
    internal class PhotoFolderList : ZALRELIN.Device.DataItemList<PhotoFolder, QDI>, RDI, System.Collections.ICollection, System.Collections.IEnumerable, HWH
    {
        private PhotoManager source;

        /// <summary>
        /// Last id handed out by I. It starts at 0, so the first album created gets 1, and
        /// renumbering an album through PhotoFolder.ND doesn't move it.
        /// </summary>
        private int lastId;

        /// <summary>
        /// Returns the first album whose category is EYH.IB, or null if there is none; albums
        /// refilled by PhotoFolder.ND from backup info get this category. The finally block
        /// disposes the enumerator even when the loop returns early.
        /// </summary>
        public PhotoFolder IBB
        {
            get
            {
                System.Collections.Generic.IEnumerator<QDI> enumerator = ((System.Collections.Generic.IEnumerable<QDI>)this).GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        PhotoFolder album = INC.I(enumerator.Current);
                        if (album.Category == EYH.IB)
                        {
                            PhotoFolder result = album;
                            return result;
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        enumerator.Dispose();
                    }
                }
                return null;
            }
        }

        QDI RDI.IBB
        {
            get
            {
                return this.IBB;
            }
        }

        /// <summary>
        /// Does the same scan as IBB but looks for category EYH.HB, returning null when no album
        /// has it.
        /// </summary>
        public PhotoFolder NHB
        {
            get
            {
                System.Collections.Generic.IEnumerator<QDI> enumerator = ((System.Collections.Generic.IEnumerable<QDI>)this).GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        PhotoFolder album = INC.I(enumerator.Current);
                        if (album.Category == EYH.HB)
                        {
                            PhotoFolder result = album;
                            return result;
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        enumerator.Dispose();
                    }
                }
                return null;
            }
        }

        internal PhotoFolderList(PhotoManager source)
        {
            this.source = source;
        }

        /// <summary>
        /// Pre-increments lastId, so ids run 1, 2, 3. The new album starts with flags QXH.KB, to
        /// which its constructor adds QXH.CB, and it is added to this list before being returned.
        /// </summary>
        public PhotoFolder I(string path, EYH category)
        {
            PhotoFolder item = new PhotoFolder(this.source, this.lastId = this.lastId + 1, path, category, QXH.KB);
            this.Add(item);
            return item;
        }

        QDI RDI.I(string path, EYH category)
        {
            return this.I(path, category);
        }

        /// <summary>
        /// Matches location case-insensitively against each album's LB, which is the path the album
        /// was created with, and returns the first hit or null. ND doesn't change LB, so an album
        /// refilled from backup info still matches its original path.
        /// </summary>
        public PhotoFolder OD(string location)
        {
            System.Collections.Generic.IEnumerator<QDI> enumerator = ((System.Collections.Generic.IEnumerable<QDI>)this).GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    PhotoFolder album = INC.I(enumerator.Current);
                    if (System.String.Compare(album.LB, location, true) == 0)
                    {
                        PhotoFolder result = album;
                        return result;
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    enumerator.Dispose();
                }
            }
            return null;
        }

        QDI RDI.OD(string location)
        {
            return this.OD(location);
        }

        /// <summary>
        /// The RDI members from here on forward directly to the base list operations.
        /// </summary>
        void RDI.Clear()
        {
            base.Clear();
        }

        bool RDI.RN(QDI item)
        {
            return base.Remove(item);
        }

        void RDI.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        QDI RDI.get_SN(int index)
        {
            return base[index];
        }
    }

    /// <summary>
    /// Represents one album. Its record holds the id, title and category, while the location, flags
    /// and PhotoList live in fields; edits to the photo list feed back through OnItemsChanged.
    /// </summary>
    internal class PhotoFolder : GTB<PhotoFolder.FolderRecord>, QDI, CYH, AYH, IEditableTitle, IRecordTitle, IObjectIdentifiable, IDeviceItem, ISyncItem, ECI, IThumbnailSource
    {
        public class FolderRecord : HTB
        {
            public int I;

            public string an;

            public string Z;

            public EYH ao;

            /// <summary>
            /// Derives the title from the last path segment only when path is non-empty; an empty
            /// or null path leaves the title field unchanged. Example: path a/b/Camera gives title
            /// Camera.
            /// </summary>
            public void EB(int id, string path, EYH category)
            {
                this.I = id;
                this.Z = path;
                this.ao = category;
                if (!System.String.IsNullOrEmpty(path))
                {
                    this.an = System.IO.Path.GetFileName(path);
                }
            }
        }

        /// <summary>
        /// Created in the constructor with this album as its owner and never replaced.
        /// </summary>
        private PhotoList items;

        private PhotoManager source;

        /// <summary>
        /// Set in the constructor with CB added. ClearModified clears the CB bit, and
        /// ND(IBackupAlbumInfo) replaces the whole value.
        /// </summary>
        private QXH flags;

        /// <summary>
        /// The path given at construction; LB reads it, and nothing shown changes it afterwards.
        /// </summary>
        private string location;

        public PhotoManager NHB
        {
            get
            {
                return this.source;
            }
        }

        public EYH Category
        {
            get
            {
                return this.BT.ao;
            }
        }

        /// <summary>
        /// Returns the constant BYH.II for every album.
        /// </summary>
        public BYH Kind
        {
            get
            {
                return BYH.II;
            }
        }

        public QXH OB
        {
            get
            {
                return this.flags;
            }
        }

        public PhotoList HBB
        {
            get
            {
                return this.items;
            }
        }

        IAlbumPhotoCollection QDI.HBB
        {
            get
            {
                return this.items;
            }
        }

        object IObjectIdentifiable.TB
        {
            get
            {
                return this.BT.I;
            }
        }

        public int TB
        {
            get
            {
                return this.BT.I;
            }
        }

        public string Title
        {
            get
            {
                return this.BT.an;
            }
            // Stores the new title only when LNC.I, given the current and the new title, returns
            // true; otherwise the assignment is ignored.
            set
            {
                if (LNC.I(this.Title, value))
                {
                    this.BT.an = value;
                }
            }
        }

        public string LB
        {
            get
            {
                return this.location;
            }
        }

        /// <summary>
        /// The add and remove accessors don't store handlers, so nothing is ever raised through
        /// this event.
        /// </summary>
        public event ZALRELIN.Device.SyncItemCompletedHandler ItemCompleted
        {
            add
            {
            }
            remove
            {
            }
        }

        /// <summary>
        /// Location is the album's path, so lookups by location find the album.
        /// </summary>
        internal PhotoFolder(PhotoManager source, int id, string path, EYH category, QXH flags)
        {
            this.location = path;
            this.source = source;
            // Creates the list and attaches OnItemsChanged before the record is filled, so the
            // handler is in place from the start.
            this.items = new PhotoList(this);
            ((FTB)this.items).OHB += new MWH(this.OnItemsChanged);
            // BT must already hold a record here, because EB writes into it rather than replacing
            // it.
            this.BT.EB(id, path, category);
            // Always adds CB to the caller's flags; ClearModified removes it again.
            this.flags = flags | QXH.CB;
        }

        /// <summary>
        /// Albums can't be written back through this interface, so the call always throws.
        /// </summary>
        public IDeviceTask IB(IDataSource target, ZALRELIN.Device.SyncCompletedHandler handler, object state)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Reacts only to change kinds CB, HV and JV, and only while FAB equals IWH.JV; in that
        /// case it calls BAB on this album. SmsItemList.OL applies the same rule to message
        /// threads.
        /// </summary>
        private void OnItemsChanged(object sender, NWH e)
        {
            JWH change = e.I;
            if (change != JWH.CB && change != JWH.HV && change != JWH.JV)
            {
                return;
            }
            if (this.FAB != IWH.JV)
            {
                return;
            }
            this.BAB();
        }

        /// <summary>
        /// Takes the id and title from the backup album and forces category EYH.IB, which makes
        /// this the album PhotoFolderList.IBB finds. It replaces the flags with QXH.IB, dropping
        /// CB, and leaves the location and photos as they were.
        /// </summary>
        internal void ND(IBackupAlbumInfo album)
        {
            this.BT.I = album.Id;
            this.BT.an = album.Title;
            EYH category = EYH.IB;
            QXH flags = QXH.IB;
            this.flags = flags;
            this.BT.ao = category;
        }

        /// <summary>
        /// Changes only the id; PhotoFolderList.lastId isn't updated.
        /// </summary>
        internal void ND(int id)
        {
            this.BT.I = id;
        }

        /// <summary>
        /// Clears only the CB bit and leaves the other flag bits as they are.
        /// </summary>
        internal void ClearModified()
        {
            this.flags &= ~QXH.CB;
        }
    }

    /// <summary>
    /// Holds the photos of one album. Lookup by id is supported, but adding by path isn't.
    /// </summary>
    internal class PhotoList : ZALRELIN.Device.DataItemList<Photo, IAlbumPhoto>, IAlbumPhotoCollection, System.Collections.ICollection, System.Collections.IEnumerable, HWH
    {
        private PhotoFolder album;

        public PhotoList(PhotoFolder album)
        {
            this.album = album;
        }

        /// <summary>
        /// Unboxes id as int, so a null id or an id of another type throws before the search.
        /// Returns the first photo whose TB equals it, or null.
        /// </summary>
        public IAlbumPhoto OD(object id)
        {
            System.Collections.Generic.IEnumerator<IAlbumPhoto> enumerator = ((System.Collections.Generic.IEnumerable<IAlbumPhoto>)this).GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    Photo item = MNC.I(enumerator.Current);
                    if (item.TB == (int)id)
                    {
                        IAlbumPhoto result = item;
                        return result;
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    enumerator.Dispose();
                }
            }
            return null;
        }

        /// <summary>
        /// Both adding overloads always throw NotSupportedException.
        /// </summary>
        public IAlbumPhoto I(string path)
        {
            throw new System.NotSupportedException();
        }

        public IAlbumPhoto I(string path, MediaType type, System.DateTime created, System.DateTime modified)
        {
            throw new System.NotSupportedException();
        }

        void IAlbumPhotoCollection.Clear()
        {
            base.Clear();
        }

        bool IAlbumPhotoCollection.RN(IAlbumPhoto item)
        {
            return base.Remove(item);
        }

        void IAlbumPhotoCollection.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IAlbumPhoto IAlbumPhotoCollection.get_SN(int index)
        {
            return base[index];
        }
    }

    /// <summary>
    /// Represents one picture or video. Its record keeps the file name, extension, full path, size,
    /// times and type, filled either by the path constructor or by ND from backup info.
    /// </summary>
    internal class Photo : GTB<Photo.PhotoRecord>, IAlbumPhoto, IPictureDimensions, ICategorizedMedia, IMediaCache, IMediaTypeAndSize, IEditableTitle, IRecordTitle, ITimestampedItem, IDeviceItem, ISyncItem, IThumbnailSource, IObjectIdentifiable
    {
        public class PhotoRecord : HTB
        {
            public int I;

            public string ar;

            public string Z;

            public string AB;

            public string BB;

            public long at;

            public System.DateTime au;

            /// <summary>
            /// Defaults for a fresh record: av is MinValue, the orientation is Qj, ax is JB, the
            /// media type is TB and CB is empty.
            /// </summary>
            public System.DateTime av = System.DateTime.MinValue;

            public PhotoOrientation aw = PhotoOrientation.Qj;

            public PXH ax = PXH.JB;

            public MediaType ay = MediaType.TB;

            public string CB = string.Empty;

            public ZALRELIN.Device.BlackBerry.PhotoType az;
        }

        private PhotoFolder album;

        private QXH flags;

        public PhotoFolder IAB
        {
            get
            {
                return this.album;
            }
            internal set
            {
                this.album = value;
            }
        }

        /// <summary>
        /// Reaches the manager through the album, so a photo without an album gives null.
        /// </summary>
        public PhotoManager NHB
        {
            get
            {
                if (this.album != null)
                {
                    return this.album.NHB;
                }
                return null;
            }
        }

        object IObjectIdentifiable.TB
        {
            get
            {
                return this.TB;
            }
        }

        public int TB
        {
            get
            {
                return this.BT.I;
            }
        }

        public string Title
        {
            get
            {
                return this.BT.ar;
            }
            set
            {
                this.BT.ar = value;
            }
        }

        public string KB
        {
            get
            {
                return this.BT.Z;
            }
        }

        public string MB
        {
            get
            {
                return this.BT.AB;
            }
        }

        public string LB
        {
            get
            {
                return this.BT.BB;
            }
            set
            {
                this.BT.BB = value;
            }
        }

        public long QB
        {
            get
            {
                return this.BT.at;
            }
        }

        public System.DateTime RB
        {
            get
            {
                return this.BT.au;
            }
        }

        public System.DateTime SB
        {
            get
            {
                return this.BT.av;
            }
        }

        public PhotoOrientation XN
        {
            get
            {
                return this.BT.aw;
            }
        }

        public ZALRELIN.Device.BlackBerry.PhotoType PhotoKind
        {
            get
            {
                return this.BT.az;
            }
        }

        /// <summary>
        /// Returns the album id. Unlike NHB it reads the album without a null check, so the photo
        /// must have an album.
        /// </summary>
        public int HV
        {
            get
            {
                return this.IAB.TB;
            }
        }

        public PXH JB
        {
            get
            {
                return this.BT.ax;
            }
        }

        public MediaType PB
        {
            get
            {
                return this.BT.ay;
            }
        }

        public string NB
        {
            get
            {
                return this.BT.CB;
            }
        }

        public QXH OB
        {
            get
            {
                return this.flags;
            }
        }

        /// <summary>
        /// Maps media type UB to category NB and every other type, TB included, to OB.
        /// </summary>
        public MediaCategoryType RM
        {
            get
            {
                if (this.PB == MediaType.UB)
                {
                    return MediaCategoryType.NB;
                }
                return MediaCategoryType.OB;
            }
        }

        /// <summary>
        /// Dimensions and size aren't tracked: ZN, YN and QM always report zero.
        /// </summary>
        public double ZN
        {
            get
            {
                return 0.0;
            }
        }

        public double YN
        {
            get
            {
                return 0.0;
            }
        }

        public System.Drawing.Size QM
        {
            get
            {
                return new System.Drawing.Size(0, 0);
            }
        }

        /// <summary>
        /// Splits path into a file name and an extension and also keeps the full path. Example:
        /// dir/img.JPG gives Z img.JPG, AB JPG and BB dir/img.JPG. The extension is trimmed without
        /// a null guard, so path must not be null.
        /// </summary>
        public Photo(int id, string title, string path, System.DateTime date, MediaType type)
        {
            Photo.PhotoRecord data = new Photo.PhotoRecord();
            data.I = id;
            data.ar = title;
            data.Z = Path.GetFileName(path);
            data.AB = Path.GetExtension(path).TrimStart(new char[]
			{
				'.'
			});
            data.BB = path;
            data.au = date;
            data.ay = type;
            this.BT = data;
        }

        /// <summary>
        /// ND fills the record before the album is set, so ND must not depend on the album. BT must
        /// already hold a record, because ND writes into its fields.
        /// </summary>
        public Photo(IBackupPhotoInfo record, PhotoFolder album)
        {
            this.ND(record);
            this.album = album;
        }

        /// <summary>
        /// Exports through the album's manager by passing the full path to PS.RC.IF, so the photo
        /// needs an album and the album a manager.
        /// </summary>
        public IDeviceTask FB(IDataTarget target, ZALRELIN.Device.SyncCompletedHandler handler, object state)
        {
            return this.album.NHB.PS.RC.IF(this.LB, target, handler, state);
        }

        /// <summary>
        /// Ignores both option arguments and opens the file at LB read-only; File.OpenRead throws
        /// if the file is missing.
        /// </summary>
        public Stream EB(ZIL options, FileOptions fileOptions)
        {
            return File.OpenRead(this.LB);
        }

        public IDeviceTask IB(IDataSource target, ZALRELIN.Device.SyncCompletedHandler handler, object state)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Overwrites the record from backup info. The extension step uses ??, so a null path
        /// yields an empty extension instead of throwing.
        /// </summary>
        internal void ND(IBackupPhotoInfo record)
        {
            this.BT.I = record.Id;
            this.BT.au = record.CreateTime;
            this.BT.AB = (Path.GetExtension(record.Path) ?? string.Empty).TrimStart(new char[]
			{
				'.'
			});
            this.BT.ar = record.Title;
            this.BT.Z = Path.GetFileName(record.Path);
            this.BT.ax = PXH.PB;
            // Maps Video to media type UB and the default PhotoType to TB. Any other type leaves
            // ay as it was, which on a new record is TB.
            ZALRELIN.Device.BlackBerry.PhotoType photoType = record.Type;
            if (photoType != ZALRELIN.Device.BlackBerry.PhotoType.Video)
            {
                if (photoType == default(ZALRELIN.Device.BlackBerry.PhotoType))
                {
                    this.BT.ay = MediaType.TB;
                }
            }
            else
            {
                this.BT.ay = MediaType.UB;
            }
            // An empty path keeps whatever BB held before, so a refill with a blank path doesn't
            // erase a known location.
            if (!string.IsNullOrEmpty(record.Path))
            {
                this.BT.BB = record.Path;
            }
            this.BT.az = record.Type;
            this.BT.at = record.Size;
            // Derives CB from the extension just stored, so it must run after AB is set.
            this.BT.CB = HQK.Z(this.BT.AB);
        }

        /// <summary>
        /// Changes only the id.
        /// </summary>
        internal void ND(int id)
        {
            this.BT.I = id;
        }

        internal void ClearModified()
        {
            this.flags &= ~QXH.CB;
        }
    }

    /// <summary>
    /// A Photo that also exposes the playable and tag interfaces. Each of those members returns
    /// zero or empty, and their setters discard the value.
    /// </summary>
    internal class CamPhoto : Photo, BDI, IPlayableMediaInfo, ICategorizedMedia, IMediaCache, IMediaTypeAndSize, IEditableTitle, IRecordTitle, ITimestampedItem, IDeviceItem, ISyncItem, IThumbnailSource, IMusicTags, IObjectIdentifiable, IPictureDimensions
    {
        public double PM
        {
            get
            {
                return 0.0;
            }
            set
            {
            }
        }

        public string SM
        {
            get
            {
                return System.String.Empty;
            }
            set
            {
            }
        }

        public string TM
        {
            get
            {
                return System.String.Empty;
            }
            set
            {
            }
        }

        public string UM
        {
            get
            {
                return System.String.Empty;
            }
            set
            {
            }
        }

        public int WM
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        /// <summary>
        /// Goes through Photo's backup constructor, using whatever NNC.I yields as the album.
        /// </summary>
        public CamPhoto(IBackupPhotoInfo record) : base(record, NNC.I)
        {
        }
    }

    /// <summary>
    /// Carries an album read from a backup; only Title can change after construction.
    /// PhotoFolder.ND copies its Id and Title.
    /// </summary>
    public class BackupAlbumInfo : IBackupAlbumInfo
    {
        private int id;

        private ZALRELIN.Device.BlackBerry.AlbumKind kind;

        private string name;

        private int count;

        public int Id
        {
            get
            {
                return this.id;
            }
        }

        public string Title
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        public int PhotoCount
        {
            get
            {
                return this.count;
            }
        }

        public ZALRELIN.Device.BlackBerry.AlbumKind Kind
        {
            get
            {
                return this.kind;
            }
        }

        public BackupAlbumInfo(int id, ZALRELIN.Device.BlackBerry.AlbumKind kind, string name, int count)
        {
            this.id = id;
            this.name = name;
            this.count = count;
            this.kind = kind;
        }
    }

    /// <summary>
    /// Carries one backup photo for Photo.ND; all six values are fixed at construction.
    /// </summary>
    public class BackupPhotoInfo : IBackupPhotoInfo
    {
        private int id;

        private string title;

        private string path;

        private System.DateTime date;

        private ZALRELIN.Device.BlackBerry.PhotoType photoType;

        private long size;

        public int Id
        {
            get
            {
                return this.id;
            }
        }

        public string Title
        {
            get
            {
                return this.title;
            }
        }

        public string Path
        {
            get
            {
                return this.path;
            }
        }

        public System.DateTime CreateTime
        {
            get
            {
                return this.date;
            }
        }

        public ZALRELIN.Device.BlackBerry.PhotoType Type
        {
            get
            {
                return this.photoType;
            }
        }

        public long Size
        {
            get
            {
                return this.size;
            }
        }

        public BackupPhotoInfo(int id, string title, string path, System.DateTime date, ZALRELIN.Device.BlackBerry.PhotoType photoType, long size)
        {
            this.id = id;
            this.title = title;
            this.path = path;
            this.date = date;
            this.photoType = photoType;
            this.size = size;
        }
    }

    /// <summary>
    /// Four integer sides with a shortcut flag. While allEqual is set, all four fields hold the
    /// same value, so reading any side returns top; setting one side clears the flag, and the other
    /// sides keep that shared value.
    /// </summary>
    public struct UKC
    {
        /// <summary>
        /// A default UKC has this flag false and all sides 0, unlike bp, which is built with the
        /// all-equal constructor.
        /// </summary>
        private bool allEqual;

        private int top;

        private int left;

        private int right;

        private int bottom;

        public static readonly UKC bp;

        /// <summary>
        /// Returns the shared value, or -1 when the sides differ. Setting it writes the value to
        /// all four sides and sets the flag; setting the value already held in the all-equal state
        /// does nothing.
        /// </summary>
        public int I
        {
            get
            {
                if (!this.allEqual)
                {
                    return -1;
                }
                return this.top;
            }
            set
            {
                if (!this.allEqual || this.top != value)
                {
                    this.allEqual = true;
                    this.top = (this.left = (this.right = (this.bottom = value)));
                }
            }
        }

        public int Z
        {
            get
            {
                if (this.allEqual)
                {
                    return this.top;
                }
                return this.bottom;
            }
            set
            {
                if (this.allEqual || this.bottom != value)
                {
                    this.allEqual = false;
                    this.bottom = value;
                }
            }
        }

        public int AB
        {
            get
            {
                if (this.allEqual)
                {
                    return this.top;
                }
                return this.left;
            }
            set
            {
                if (this.allEqual || this.left != value)
                {
                    this.allEqual = false;
                    this.left = value;
                }
            }
        }

        public int BB
        {
            get
            {
                if (this.allEqual)
                {
                    return this.top;
                }
                return this.right;
            }
            set
            {
                if (this.allEqual || this.right != value)
                {
                    this.allEqual = false;
                    this.right = value;
                }
            }
        }

        /// <summary>
        /// Top side. Its getter reads top directly because top also holds the shared value in the
        /// all-equal state.
        /// </summary>
        public int CB
        {
            get
            {
                return this.top;
            }
            set
            {
                if (this.allEqual || this.top != value)
                {
                    this.allEqual = false;
                    this.top = value;
                }
            }
        }

        /// <summary>
        /// Horizontal total, left plus right; EB is the vertical total, top plus bottom.
        /// </summary>
        public int DB
        {
            get
            {
                return this.AB + this.BB;
            }
        }

        public int EB
        {
            get
            {
                return this.CB + this.Z;
            }
        }

        static UKC()
        {
            UKC.bp = new UKC(0);
        }

        /// <summary>
        /// Sets all four sides to one value and sets the flag.
        /// </summary>
        public UKC(int all)
        {
            this.allEqual = true;
            this.top = (this.left = (this.right = (this.bottom = all)));
        }

        /// <summary>
        /// Takes arguments in left, top, right, bottom order and recomputes the flag, so four equal
        /// values produce the all-equal state.
        /// </summary>
        public UKC(int left, int top, int right, int bottom)
        {
            this.top = top;
            this.left = left;
            this.right = right;
            this.bottom = bottom;
            this.allEqual = (this.top == this.left && this.top == this.right && this.top == this.bottom);
        }

        public static UKC fj(UKC first, UKC second)
        {
            return SNC.I(first, second);
        }

        public static UKC fk(UKC first, UKC second)
        {
            return RNC.I(first, second);
        }

        /// <summary>
        /// Returns false when QNC.I yields null; otherwise compares through PNC.I.
        /// </summary>
        public override bool Equals(object other)
        {
            return QNC.I(other) != null && PNC.I((UKC)other, this);
        }

        /// <summary>
        /// Adds side by side through the four-value constructor, which recomputes the flag.
        /// Example: (1,2,3,4) + (10,10,10,10) gives (11,12,13,14) with the flag off.
        /// </summary>
        public static UKC operator +(UKC first, UKC second)
        {
            return new UKC(first.AB + second.AB, first.CB + second.CB, first.BB + second.BB, first.Z + second.Z);
        }

        public static UKC operator -(UKC first, UKC second)
        {
            return new UKC(first.AB - second.AB, first.CB - second.CB, first.BB - second.BB, first.Z - second.Z);
        }

        /// <summary>
        /// Compares the four sides through their getters, so an all-equal value and one holding the
        /// same four numbers separately compare equal.
        /// </summary>
        public static bool operator ==(UKC first, UKC second)
        {
            return first.AB == second.AB && first.CB == second.CB && first.BB == second.BB && first.Z == second.Z;
        }

        public static bool operator !=(UKC first, UKC second)
        {
            return !PNC.I(first, second);
        }

        /// <summary>
        /// XORs left, unshifted, with top, right and bottom passed through FB with 8, 16 and 24.
        /// Example: all sides 0 give 0.
        /// </summary>
        public override int GetHashCode()
        {
            return this.AB ^ UKC.FB(this.CB, 8) ^ UKC.FB(this.BB, 16) ^ UKC.FB(this.Z, 24);
        }

        /// <summary>
        /// Takes the shift count modulo 32, then ORs the left-shifted value with the value shifted
        /// right by the remaining bits.
        /// </summary>
        public static int FB(int value, int shift)
        {
            shift = shift % 32;
            return value << shift | value >> 32 - shift;
        }

        /// <summary>
        /// Joins the four sides in left, top, right, bottom order with fixed separators from XMC.I,
        /// formatting the numbers in the current culture.
        /// </summary>
        public override string ToString()
        {
            return ONC.I(new string[]
			{
				XMC.I(114),
				this.AB.ToString(System.Globalization.CultureInfo.CurrentCulture),
				XMC.I(127),
				this.CB.ToString(System.Globalization.CultureInfo.CurrentCulture),
				XMC.I(138),
				this.BB.ToString(System.Globalization.CultureInfo.CurrentCulture),
				XMC.I(153),
				this.Z.ToString(System.Globalization.CultureInfo.CurrentCulture),
				XMC.I(170)
			});
        }

        /// <summary>
        /// These reset helpers set one side, or all sides via I, back to 0 through the property
        /// setters, so the flag is handled as for any other assignment.
        /// </summary>
        private void ResetAll()
        {
            this.I = 0;
        }

        private void ResetBottom()
        {
            this.Z = 0;
        }

        private void ResetLeft()
        {
            this.AB = 0;
        }

        private void ResetRight()
        {
            this.BB = 0;
        }

        private void ResetTop()
        {
            this.CB = 0;
        }
    }
}
