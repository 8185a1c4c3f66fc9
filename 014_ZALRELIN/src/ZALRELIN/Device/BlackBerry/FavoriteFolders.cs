/*
 * The favorites folders of a PhotoManager. Loading only empties the list, so after a load it holds
 * only the folders added through Add, each a new Favorite carrying NewAdded. Find looks folders up
 * by id with a linear scan, both Save overloads return null, and SupportSyncMethods reports Add.
 * The explicit IFavoriteFolders members forward to the base list.
 */
using System;
using System.Collections.Generic;

namespace ZALRELIN.Device.BlackBerry
{
    class FavoriteFolders : Backup.ReadSyncDataItemList<Favorite, IFavoriteFolder>, IFavoriteFolders
    {
        internal PhotoManager photoMgr;

        public FavoriteFolders(PhotoManager photoMgr)
        {
            this.photoMgr = photoMgr;
        }

        #region IMobileResManager 成员

        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            // No task is returned, so a caller gets nothing to wait on.
            return null;
        }


        #endregion


        #region IMobileResManager 成员

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            return null;
        }

        #endregion


        #region IPhotoAlbumList 成员

        public IFavoriteFolder Add(object defaultFolderId, string name)
        {
            // defaultFolderId must be a boxed int; the unboxing cast throws InvalidCastException
            // otherwise.
            Favorite item = new Favorite(this, (int)defaultFolderId, name);
            this.Add(item);
            return item;
        }

        /// <summary>
        /// id must be a boxed long or a boxed int.
        /// </summary>
        IFavoriteFolder IFavoriteFolders.Find(object id)
        {
            // A boxed int 5 becomes 5L; any other boxed type, such as a short, fails the unboxing
            // to long with InvalidCastException.
            return Find(id is int ? (long)(int)id : (long)id);
        }

        public IFavoriteFolder Find(long id)
        {
            foreach (var item in this)
            {
                // The int id widens to long for the comparison; the first match is returned, and
                // null when none matches.
                if (((Favorite)item).Id == id)
                {
                    return item;
                }
            }
            return null;
        }
        #endregion

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.Add; }
        }

        protected override bool OnLoad(AsyncTask task, object userState)
        {
            // No favorites are read from the backup; the list is just emptied and the load
            // reported as done.
            this.ListClear();
            return true;
        }

        #region IPhotoAlbumList 成员


        public IFavoriteFolder Add(object defaultFolderId, FavoriteSubClass subClass, string name)
        {
            throw new NotSupportedException();
        }

        #endregion
        #region IFavoriteFolders 成员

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

        IFavoriteFolder IFavoriteFolders.this[int index]
        {
            get { return base[index]; }
        }

        #endregion

    }
}
