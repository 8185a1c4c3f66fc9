/*
 * Represents one photo entry of a favourite album, keyed by a composite id of photo id and folder
 * id. FavoriteFolders creates these while loading, and FavoriteItems.Add creates them on request.
 * The parent favourite leads back to the shared photo database. FavoriteItemId gives value
 * equality and a hash over its two fields, which FavoriteItems uses to look items up by id.
 */
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    internal class FavoriteItem : DataItem<FavoriteItem.ItemRecord>, IFavoriteItem, IObjectIdKeyDataItem
    {
        IMedia media;
        IMediaFolder folder;
        Favorite parent;

        public FavoriteItem(Favorite parent, int foderId, int photoId, int order)
        {
            // The id takes the photo id first and the folder id second, the reverse of the
            // constructor's parameter order.
            this.Record = new ItemRecord
            {
                id = new FavoriteItemId(photoId, foderId),
                folderid = foderId,
                mediaId = photoId,
                order = order,
            };
            this.parent = parent;
        }

        /// <summary>
        /// Order defaults to 0 when not given.
        /// </summary>
        public FavoriteItem(Favorite parent, int foderId, int photoId) :
            this(parent, foderId, photoId, 0) { }

        object IObjectIdKeyDataItem.Id
        {
            get { return this.Record.id; }
        }

        object IFavoriteItem.Id
        {
            get { return this.Record.id; }
        }

        object IFavoriteItem.FolderId
        {
            get { return this.Record.folderid; }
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
            get { return this.Record.mediaId; }
        }

        public int FolderId
        {
            get { return this.Record.folderid; }
        }

        public int Order
        {
            get { return this.Record.order; }
            set { this.Record.order = value; }
        }

        /// <summary>
        /// Media and Folder are plain settable references that no constructor fills; they stay null
        /// until assigned.
        /// </summary>
        public IMedia Media
        {
            get { return this.media;}
            set { this.media = value; }
        }

        public IMediaFolder Folder
        {
            get { return this.folder; }
            set { this.folder = value; }
        }

        public IPhotoDB PhotoDB
        {
            // Goes through the parent favourite's FavoriteFolders, which ignores the folder id.
            get { return parent.Parent.GetPhotoDB(FolderId); }
        }


        private void Assign(int mediaId)
        {
            this.Record.mediaId = mediaId;
        }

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
                // Any object that is not a FavoriteItemId, null included, compares unequal.
                return other is FavoriteItemId && ((FavoriteItemId)other) == this;
            }

            public static bool operator ==(FavoriteItemId p1, FavoriteItemId p2)
            {
                return p1.photoId == p2.photoId && p1.folderId == p2.folderId;
            }

            public static bool operator !=(FavoriteItemId p1, FavoriteItemId p2)
            {
                return !(p1 == p2);
            }

            public override int GetHashCode()
            {
                // Example: folderId 1 rotates to 256, and photoId 3 XOR 256 gives 259; the long
                // result is truncated to int.
                return (int)(photoId ^ RotateLeft(folderId, 8));
            }

            public static long RotateLeft(long value, int nBits)
            {
                // nBits is reduced modulo 32, and the high part is taken by shifting right by 32
                // minus nBits. For values below 2^24 and nBits 8, that part is 0, so the result is
                // just value times 256.
                nBits %= 32;
                return (((value) << nBits) | ((value) >> (32 - nBits)));
            }
        }
    }
}
