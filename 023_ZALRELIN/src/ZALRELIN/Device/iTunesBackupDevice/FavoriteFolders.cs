/*
 * Holds the favourite albums of a backup and builds them from the photo database when loaded.
 * OnLoad reads every album and maps each category to its first static album. It then makes a
 * Favorite for each virtual album whose category has such a static album, and fills it with one
 * FavoriteItem per photo whose category is also mapped. All favourites share the manager's single
 * database, and Add creates a new in-memory favourite. Both Save overloads return null, and only
 * deletion is reported as a supported sync method.
 */
using System;
using System.Collections.Generic;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    using Backup;
    
    internal class FavoriteFolders : ReadSyncDataItemList<Favorite, IFavoriteFolder>,
        IFavoriteFolders
    {
        internal PhotoManager photoMgr;
        public FavoriteFolders(PhotoManager photoMgr)
        {
            this.photoMgr = photoMgr;
        }

        public IPhotoDB PhotoDB
        {
            get { return this.photoMgr.PhotoDB; }
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.Delete; }
        }

        internal IPhotoDB GetPhotoDB(int folderId)
        {
            // folderId is ignored; every favourite shares the one database of the photo manager.
            return this.photoMgr.PhotoDB;
        }

        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            return null;
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted,
            SyncItemCompletedHandler itemCompleted, object userState)
        {
            return null;
        }

        public IFavoriteFolder Add(object defaultFolderId, string name)
        {
            // defaultFolderId must be a boxed int; any other boxed type makes the cast throw
            // InvalidCastException.
            Favorite folder = new Favorite(this, (int)defaultFolderId, name);
            this.Add(folder);
            return folder;
        }

        /// <summary>
        /// A backup's favourite albums are all static ones.
        /// </summary>
        IFavoriteFolder IFavoriteFolders.Add(object defaultFolderId, FavoriteSubClass subClass, string name)
        {
            return this.Add(defaultFolderId, name);
        }

        IFavoriteFolder IFavoriteFolders.Find(object id)
        {
            // Unboxes as int before widening, so a boxed long id throws InvalidCastException
            // instead of matching.
            return this.Find((long)(int)id);
        }

        public IFavoriteFolder Find(long id)
        {
            // Linear scan that returns the first favourite with that id, or null when none has it.
            foreach (Favorite folder in this)
            {
                if (folder.Id == id)
                {
                    return folder;
                }
            }
            return null;
        }


        protected override bool OnLoad(AsyncTask task, object userState)
        {
            IPhotoDB db = this.photoMgr.PhotoDB;
            // Clears the list before reading, so a reload replaces the favourites rather than
            // appending to them.
            base.ListClear();
            IAlbumInfo[] albums = db.GetAlbums();
            Dictionary<AlbumCategory, int> dicVirtualIndex = 
                new Dictionary<AlbumCategory,int>();
            // First pass: each category keeps only the id of its first static album, e.g. static
            // Library albums 1 then 5 map Library to 1.
            foreach (IAlbumInfo albumInfo in albums)
            {
                if (albumInfo.Kind == AlbumKind.Static)
                {
                    if (!dicVirtualIndex.ContainsKey(albumInfo.Category))
                    {
                        dicVirtualIndex.Add(albumInfo.Category, albumInfo.Id);
                    }
                }
            }
            foreach (IAlbumInfo albumInfo in albums)
            {
                // Second pass: a virtual album becomes a favourite only if its category was
                // mapped; with the map above, virtual Library album 9 becomes a favourite whose
                // default folder id is 1.
                if (albumInfo.Kind == AlbumKind.Virtual && dicVirtualIndex.ContainsKey(
                    albumInfo.Category))
                {
                    int folderId = dicVirtualIndex[albumInfo.Category];
                    Favorite favoriteFolder = new Favorite(this, folderId, albumInfo);
                    base.ListAdd(favoriteFolder);
                    // Photos are fetched by the favourite's own album id. Each item gets the
                    // static folder id of the photo's category, with folderId reused as the out
                    // variable. Photos whose category has no static album are skipped.
                    IPhotoInfo[] photos = db.GetPhotos(favoriteFolder.Id);
                    foreach (IPhotoInfo photo in photos)
                    {
                        if (dicVirtualIndex.TryGetValue(photo.Category, out folderId))
                        {
                            FavoriteItem item = new FavoriteItem(favoriteFolder, folderId, photo.Id);
                            favoriteFolder.Items.ListAdd(item);
                            // Accepts each item, then the item list, then the favourite, once all
                            // of the favourite's entries are added.
                            item.AcceptChanges();
                        }
                    }
                    favoriteFolder.Items.AcceptChanges();
                    favoriteFolder.AcceptChanges();
                }
            }
            return true;
        }

        IFavoriteFolder IFavoriteFolders.this[int index]
        {
            get { return base[index]; }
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
}
