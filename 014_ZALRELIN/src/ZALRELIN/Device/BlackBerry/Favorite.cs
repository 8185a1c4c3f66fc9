/*
 * One favorites folder of the photo manager. Its record keeps the folder's id, the default folder
 * id and the title, and it owns a FavoriteItems list of the photos in it. Built from an album
 * info, it copies the album's id and title and drops every media flag; built from a name, it is a
 * new folder whose id stays 0 until Assign(int), with NewAdded added to the default flags. Id is
 * exposed both as int and boxed for the key interface. Saving, thumbnails and the cover media
 * throw NotSupportedException.
 */
using System;
using System.Drawing;

namespace ZALRELIN.Device.BlackBerry
{
    class Favorite : DataItem<Favorite.ItemRecord>, IFavoriteFolder, IObjectIdKeyDataItem
    {
        public class ItemRecord : DataRecord
        {
            public int id;
            public int defaultfolderid;
            public string title;
        }

        FavoriteFolders parent;
        FavoriteItems items;

        /// <summary>
        /// Default flags for every instance; the album constructor clears them through Assign, and
        /// the name constructor adds NewAdded.
        /// </summary>
        MediaAttributes attrs = MediaAttributes.CheckRecordNull | MediaAttributes.CheckDate |
MediaAttributes.CheckOwner | MediaAttributes.SyncWithDefault |
MediaAttributes.SyncAddNewMedia | MediaAttributes.SyncDelOtherMedia;

        public Favorite(FavoriteFolders parent, int defaultFolderId, IAlbumInfo albumInfo)
        {
            // Assign writes into the record and replaces attrs with None before the items list and
            // parent are set.
            Assign(albumInfo);
            Record.defaultfolderid = defaultFolderId;
            items = new FavoriteItems(this);
            this.parent = parent;
        }

        public Favorite(FavoriteFolders parent, int defaultFolderId, string name)
        {
            this.attrs |= MediaAttributes.NewAdded;
            // id is not set here, so it stays 0 until Assign(int) is called.
            this.Record = new ItemRecord() { defaultfolderid = defaultFolderId, title = name };
            items = new FavoriteItems(this);
            this.parent = parent;
        }

        internal void Assign(IAlbumInfo albumInfo)
        {
            attrs = MediaAttributes.None;
            Record.id = albumInfo.Id;
            Record.title = albumInfo.Title;
        }


        internal void Assign(int id)
        {
            Record.id = id;
        }

        internal void ResetNewAdded()
        {
            // Clears only NewAdded: CheckDate | NewAdded becomes CheckDate.
            this.attrs = this.attrs & (~MediaAttributes.NewAdded);
        }
        #region IPhotoAlbum 成员

        object IObjectIdKeyDataItem.Id
        {
            // The int id boxed, for lookups by object key.
            get { return this.Record.id; }
        }

        public int Id
        {
            get { return Record.id; }
        }
        object IFavoriteFolder.DefaultFolderId
        {
            get { return Record.defaultfolderid; }
        }

        public int DefaultFolderId
        {
            get { return Record.defaultfolderid; }
        }
        public string Title
        {
            get
            {
                return Record.title;
            }
            set
            {
                Record.title = value;
            }
        }
        public MediaFolderCategory Category
        {
            get { return MediaFolderCategory.Favorites; }
        }
        IFavoriteItems IFavoriteFolder.Items
        {
            get { return this.items; }
        }
        public FavoriteItems Items
        {
            get
            {
                return items;
            }
        }
        #endregion

        public MediaAttributes Attributes
        {
            get { return this.attrs; }
        }

        public FavoriteFolders Parent
        {
            get { return this.parent; }
        }

        #region IPhotoAlbum 成员


        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region IPhotoAlbum 成员


        public IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IFavoriteFolder 成员

        public FavoriteSubClass SubClass
        {
            get { return FavoriteSubClass.Listitem; }
        }

        public object CoverMediaId
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        #endregion
    }
}
