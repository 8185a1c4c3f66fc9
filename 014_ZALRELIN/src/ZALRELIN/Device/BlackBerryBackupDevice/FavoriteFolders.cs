/*
 * Keeps favorite photo folders as an in-memory collection: FavoriteFolders holds Favorite entries,
 * each Favorite owns a FavoriteItems list, and each FavoriteItem records a photo id and folder id
 * pair. Add creates favorites and items in memory with their owning list or favorite as parent.
 * The favorite list is emptied on each load and nothing is read back into it. Items are keyed by a
 * FavoriteItemId value that compares photo id and folder id together. The untyped interface
 * members cast their object arguments to int or to that key before calling the typed members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Drawing;
using ZALRELIN.Common;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.BlackBerryBackupDevice
{
    /// <summary>
    /// Collection of Favorite folders owned by one PhotoManager, which passes itself into the
    /// constructor; sync support is reported as Read only.
    /// </summary>
    internal class FavoriteFolders
        : ReadSyncDataItemList<Favorite, IFavoriteFolder>, IFavoriteFolders
    {
        internal PhotoManager photoMgr;

        public FavoriteFolders(PhotoManager photoMgr)
        {
            this.photoMgr = photoMgr;
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get
            {
                return MobileSyncMethods.Read;
            }
        }

        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            return null;
        }
        

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            return null;
        }
        /// <summary>
        /// Creates a favorite with the Removable, Writable, SubFolderOnly and NewAdded attributes
        /// and appends it. defaultFolderId must be a boxed int, because the unboxing cast throws
        /// InvalidCastException for a boxed long or any other type. The new favorite's Id stays 0
        /// until Assign(int) sets it.
        /// </summary>
        public IFavoriteFolder Add(object defaultFolderId, string name)
        {
            Favorite folder = new Favorite(this, (int)defaultFolderId, name);
            Add(folder);
            return folder;
        }

        IFavoriteFolder IFavoriteFolders.Find(object id)
        {
            // The object id may be a boxed int or a boxed long; it is converted to long before
            // the lookup.
            return Find(Convert.ToInt64(id));
        }

        /// <summary>
        /// Linear scan that returns the first favorite whose int Id equals id after widening to
        /// long, or null. With several new favorites all still at Id 0, Find(0) returns the one
        /// added earliest.
        /// </summary>
        public IFavoriteFolder Find(long id)
        {
            foreach (Favorite folder in this)
            {
                if (folder.Id == id)
                    return folder;
            }
            return null;
        }

        /// <summary>
        /// Each load empties the list and reports success without reading any favorites, so
        /// favorites created with Add are gone after the next load.
        /// </summary>
        protected override bool OnLoad(AsyncTask task, object userState)
        {
            ListClear();
            return true;
        }

        public IFavoriteFolder Add(object defaultFolderId, FavoriteSubClass subClass, string name)
        {
            throw new NotImplementedException();
        }

        IFavoriteFolder IFavoriteFolders.this[int index]
        {
            get { return this[index]; }
        }

        bool IFavoriteFolders.Contains(IFavoriteFolder value)
        {
            return base.Contains(value);
        }

        void IFavoriteFolders.Clear()
        {
            base.Clear();
        }

        bool IFavoriteFolders.Remove(IFavoriteFolder value)
        {
            return base.Remove(value);
        }

        void IFavoriteFolders.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }
    }

    /// <summary>
    /// A favorite folder: id, default folder id and title live in ItemRecord, while attributes, the
    /// parent list and the item list are kept in fields outside the record.
    /// </summary>
    class Favorite
        : DataItem<Favorite.ItemRecord>, IFavoriteFolder
    {
        public class ItemRecord : DataRecord
        {
            public int id;
            public int defaultfolderid;
            public string title;
        }

        private FavoriteFolders parent;
        private FavoriteItems items;
        private MediaAttributes attrs;

        /// <summary>
        /// Builds a favorite from album info. Assign copies id and title and sets attributes to 0,
        /// then the default folder id is stored and an empty item list is attached.
        /// </summary>
        public Favorite(FavoriteFolders parent, int defaultFolderId, IAlbumInfo albumInfo)
        {
            Assign(albumInfo);
            Record.defaultfolderid = defaultFolderId;
            items = new FavoriteItems(this);
            this.parent = parent;
        }


        /// <summary>
        /// Builds a new favorite with id 0. attrs starts at 0, so the OR leaves exactly Removable,
        /// Writable, SubFolderOnly and NewAdded set.
        /// </summary>
        public Favorite(FavoriteFolders parent, int defaultFolderId, string name)
        {
            attrs |= MediaAttributes.Removable
                | MediaAttributes.Writable
                | MediaAttributes.SubFolderOnly
                | MediaAttributes.NewAdded;
            Record = new ItemRecord
            {
                defaultfolderid = defaultFolderId,
                title = name,
            };
            items = new FavoriteItems(this);
            this.parent = parent;
        }


        /// <summary>
        /// The interface id is the record's int id boxed as object, which IFavoriteFolders.Find
        /// turns back into a number with Convert.ToInt64.
        /// </summary>
        object IObjectIdKeyDataItem.Id
        {
            get { return Record.id; }
        }

        object IFavoriteFolder.DefaultFolderId
        {
            get { return Record.defaultfolderid; }
        }

        IFavoriteItems IFavoriteFolder.Items
        {
            get { return items; }
        }

        public int Id
        {
            get { return Record.id; }
        }

        public int DefaultFolderId
        {
            get { return Record.defaultfolderid; }
        }

        public string Title
        {
            get { return Record.title; }
            set { Record.title = value; }
        }

        /// <summary>
        /// Category and SubClass are fixed: every favorite reports Favorite and General.
        /// </summary>
        public MediaFolderCategory Category
        {
            get { return MediaFolderCategory.Favorite; }
        }

        public FavoriteItems Items
        {
            get { return items; }
        }

        public MediaAttributes Attributes
        {
            get { return attrs; }
        }

        public FavoriteFolders Parent
        {
            get { return parent; }
        }

        public FavoriteSubClass SubClass
        {
            get { return FavoriteSubClass.General; }
        }

        public object CoverMediaId
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        internal void Assign(IAlbumInfo albumInfo)
        {
            this.attrs = 0;
            Record.id = albumInfo.Id;
            Record.title = albumInfo.Title;
        }

        internal void Assign(int id)
        {
            Record.id = id;
        }

        /// <summary>
        /// Clears only the NewAdded bit. A favorite from the name constructor goes from
        /// Removable|Writable|SubFolderOnly|NewAdded to Removable|Writable|SubFolderOnly.
        /// </summary>
        internal void ResetNewAdded()
        {
            attrs &= ~MediaAttributes.NewAdded;
        }

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask GetThumbnail(Stream destStream, Size resolution, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Photos in one favorite; every item created through Add gets the owning Favorite as its
    /// parent.
    /// </summary>
    internal class FavoriteItems
        : DataItemList<FavoriteItem, IFavoriteItem>, IFavoriteItems
    {
        private Favorite owner;

        internal FavoriteItems(Favorite owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Both arguments must be boxed ints; the unboxing casts throw InvalidCastException for
        /// longs or other types.
        /// </summary>
        IFavoriteItem IFavoriteItems.Add(object folderId, object photoId)
        {
            return Add((int)folderId, (int)photoId);
        }

        public IFavoriteItem Add(int folderId, int photoId)
        {
            IFavoriteItem favorite = new FavoriteItem(owner, folderId, photoId);
            Add(favorite);
            return favorite;
        }

        IFavoriteItem IFavoriteItems.FindById(object id)
        {
            return FindById((FavoriteItem.FavoriteItemId)id);
        }

        /// <summary>
        /// Linear scan that unboxes each item's Id to FavoriteItemId and compares photo id and
        /// folder id with ==. It returns the first match, or null if there is none. The cast throws
        /// if any item's Id is not a FavoriteItemId.
        /// </summary>
        public IFavoriteItem FindById(FavoriteItem.FavoriteItemId id)
        {
            foreach (IFavoriteItem item in this)
            {
                if ((FavoriteItem.FavoriteItemId)item.Id == id)
                    return item;
            }
            return null;
        }

        public bool RemoveById(object id)
        {
            throw new NotImplementedException();
        }

        IFavoriteItem IFavoriteItems.this[int index]
        {
            get { return this[index]; }
        }

        bool IFavoriteItems.Contains(IFavoriteItem value)
        {
            return base.Contains(value);
        }

        void IFavoriteItems.Clear()
        {
            base.Clear();
        }

        bool IFavoriteItems.Remove(IFavoriteItem value)
        {
            return base.Remove(value);
        }

        void IFavoriteItems.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }
    }

    /// <summary>
    /// One photo in a favorite, keyed by the pair of photo id and folder id. Media and Folder are
    /// plain references set by callers and are not part of the record.
    /// </summary>
    class FavoriteItem
        : DataItem<FavoriteItem.ItemRecord>, IFavoriteItem
    {
        /// <summary>
        /// Value key over two longs; the same photo in two different folders gets two different
        /// keys.
        /// </summary>
        public struct FavoriteItemId
        {
            private long photoId;
            private long folderId;
            public FavoriteItemId(long photoId, long folderId)
            {
                this.photoId = photoId;
                this.folderId = folderId;
            }

            /// <summary>
            /// Equal only to a boxed FavoriteItemId with the same photo id and folder id; any other
            /// object, including null, gives false.
            /// </summary>
            public override bool Equals(object other)
            {
                return other is FavoriteItemId && (FavoriteItemId)other == this;
            }

            public static bool operator ==(FavoriteItemId p1, FavoriteItemId p2)
            {
                return p1.photoId == p2.photoId && p1.folderId == p2.folderId;
            }

            public static bool operator !=(FavoriteItemId p1, FavoriteItemId p2)
            {
                return !(p1 == p2);
            }

            /// <summary>
            /// Mixes folder id into the hash through RotateLeft with 8 bits, XORs it with photo id,
            /// then truncates to int. Example: photo 5 and folder 3 give 3 &lt;&lt; 8 = 768 and 3
            /// &gt;&gt; 24 = 0, so 768, and 5 ^ 768 = 773.
            /// </summary>
            public override int GetHashCode()
            {
                return (int)(photoId ^ RotateLeft(folderId, 8));
            }

            static public long RotateLeft(long value, int nBits)
            {
                nBits %= 32;
                // rotate left 
                long remainderBits = value >> 32 - nBits;
                long rotatedBits = value << nBits | remainderBits;
                return rotatedBits;
            }
        }
        public class ItemRecord : DataRecord
        {
            public FavoriteItemId id;
            public int order;
            public int mediaId;
            public int folderid;
        }

        private IMedia media;
        private IMediaFolder folder;
        private Favorite parent;

        /// <summary>
        /// The key is built with photo id first and folder id second, matching the FavoriteItemId
        /// constructor; the shorter overload passes order 0.
        /// </summary>
        public FavoriteItem(Favorite parent,int foderId, int photoId, int order)
        {
            this.Record = new ItemRecord()
            {
                id = new FavoriteItemId(photoId, foderId),
                folderid = foderId,
                mediaId = photoId,
                order = order,
            };

            this.parent = parent;
            
        }
        public FavoriteItem(Favorite parent, int foderId, int photoId)
            : this(parent,foderId, photoId, 0)
        {
        }

        object IObjectIdKeyDataItem.Id
        {
            get { return Record.id; }
        }

        object IFavoriteItem.FolderId
        {
            get { return Record.folderid; }
        }

        object IFavoriteItem.MediaId
        {
            get { return Record.mediaId; }
        }

        public FavoriteItemId Id
        {
            get { return Record.id; }
        }

        public int MediaId
        {
            get { return Record.mediaId; }
        }

        public int FolderId
        {
            get { return Record.folderid; }
        }

        public int Order
        {
            get { return Record.order; }
            set { Record.order = value; }
        }

        public IMedia Media
        {
            get { return media; }
            set { media = value; }
        }

        public IMediaFolder Folder
        {
            get { return folder; }
            set { folder = value; }
        }

        void Assign(int mediaId)
        {
            Record.mediaId = mediaId;
        }

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new NotImplementedException();
        }

    }
}
