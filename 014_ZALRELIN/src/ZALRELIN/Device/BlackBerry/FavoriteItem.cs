/*
 * One photo in a favorites folder. Its record holds a composite key of photo id and folder id, the
 * photo's order, and the media and folder ids on their own; both constructors fill the key and the
 * plain ids from the same arguments, with order 0 unless given. FavoriteItemId is a value key
 * whose equality needs both parts to match and whose hash draws on both. Media and Folder are
 * plain references that callers set, and Save throws NotSupportedException.
 */
using System;

namespace ZALRELIN.Device.BlackBerry
{
    ///<summary>
    ///业务-收藏夹的照片
    ///</summary>
    class FavoriteItem : DataItem<FavoriteItem.ItemRecord>, IFavoriteItem, IObjectIdKeyDataItem
    {
        public class ItemRecord : DataRecord
        {
            public FavoriteItemId id;
            public int order;
            public int mediaId;
            public int folderid;
        }
        public struct FavoriteItemId
        {
            private long photoId;
            private long folderId;

            public FavoriteItemId(long photoId, long folderId)
            {
                this.photoId = photoId;
                this.folderId = folderId;
            }

            public override bool Equals(object other)
            {
                // A boxed value of another type gives false; otherwise both parts must match, so
                // (12, 3) equals (12, 3) but not (3, 12).
                return other is FavoriteItemId && (FavoriteItemId)other == this;
            }
            public static bool operator ==(FavoriteItemId p1, FavoriteItemId p2)
            {
                return p1.photoId == p2.photoId &&
                       p1.folderId == p2.folderId;
            }

            public static bool operator !=(FavoriteItemId p1, FavoriteItemId p2)
            {
                return !(p1 == p2);
            }

            public override int GetHashCode()
            {
                // Equal keys give equal hashes, since both parts feed the same formula.
                return (int)(photoId ^ RotateLeft(folderId, 8));
            }

            public static long RotateLeft(long value, int nBits)
            {
                nBits %= 32;
                return (value << nBits) | (value >> (32 - nBits));
            }

        }
        IMedia media;
        IMediaFolder folder;
        Favorite parent;

        public FavoriteItem(Favorite parent, int foderId, int photoId, int order)
        {
            // The key takes the photo id first though the constructor takes the folder first:
            // FavoriteItem(p, 3, 12) has key (12, 3), folderid 3 and mediaId 12.
            Record = new ItemRecord() { id = new FavoriteItemId(photoId, foderId), folderid = foderId, mediaId = photoId, order = order };
            this.parent = parent;
        }

        /// <summary>
        /// Order defaults to 0.
        /// </summary>
        public FavoriteItem(Favorite parent, int foderId, int photoId)
            : this(parent, foderId, photoId, 0)
            
        { }

        private void Assign(int mediaId)
        {
            Record.mediaId = mediaId;
        }


        #region IFavoriteItem 成员

        public FavoriteItemId Id
        {
            get
            {
                return this.Record.id;
            }
        }

        public int MediaId
        {
            get
            {
                return Record.mediaId;
            }
        }
        
        object IObjectIdKeyDataItem.Id
        {
            get { return Record.id; }
        }

        /// <summary>
        /// Returns the key boxed, which FavoriteItems.FindById unboxes back to FavoriteItemId.
        /// </summary>
        object IFavoriteItem.Id
        {
            get { return Record.id; }
        }

        object IFavoriteItem.FolderId
        {
            get { return this.Record.folderid; }
        }

        public int FolderId
        {
            get { return Record.folderid; }
        }

        object IFavoriteItem.MediaId
        {
            get { return this.Record.mediaId; }
        }

        public int Order
        {
            get { return Record.order; }
            set { Record.order = value; }
        }

        /// <summary>
        /// Not filled by this class; it holds whatever a caller assigns.
        /// </summary>
        public IMedia Media
        {
            get
            {
                return media;
            }
            set
            {
                media = value;
            }
        }

        public IMediaFolder Folder
        {
            get
            {
                return folder;
            }
            set
            {
                folder = value;
            }
        }
        #endregion


        #region IMobileItemSync 成员

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
