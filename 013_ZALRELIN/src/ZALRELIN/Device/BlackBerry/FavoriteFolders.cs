/*
 * Holds the favorite folders of one PhotoManager and exposes them through IFavoriteFolders.
 * Folders are created here with that owner, so each takes its int id from the same manager.
 * Lookups scan the list by Guid uid. The explicit interface members forward to the DataItemList
 * base, so callers using IFavoriteFolder get the same list behaviour.
 */
namespace ZALRELIN.Device.BlackBerry
{
    using System;
    using System.Collections.Generic;

    internal class FavoriteFolders : DataItemList<FavoriteFolder, IFavoriteFolder>, IFavoriteFolders
    {
        PhotoManager owner;
        SyncState syncState;

        public FavoriteFolders(PhotoManager owner)
        {
            this.owner = owner;
        }

        #region Implements IMobileListSync

        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            return null;
        }

        public AsyncTask GetLoadTask(SyncCompletedHandler callback, object userState)
        {
            return null;
        }

        public AsyncTask Load(bool forceReload)
        {
            return null;
        }

        #endregion

        #region Implements IMobileSync

        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            return null;
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            return null;
        }

        #endregion

        #region Implements IFavoriteFolders

        /// <summary>
        /// Shorthand that creates a GeneralFavoriteFolder.
        /// </summary>
        public IFavoriteFolder Add(object defaultFolderId, string name)
        {
            return Add(defaultFolderId, FavoriteSubClass.GeneralFavoriteFolder, name);
        }

        /// <summary>
        /// The id arrives as object and must be a boxed Guid, otherwise the cast throws. The new
        /// folder has NewAdded set and is appended, with no check for an existing folder of the
        /// same name.
        /// </summary>
        public IFavoriteFolder Add(object defaultFolderId, FavoriteSubClass subClass, string name)
        {
            FavoriteFolder f = new FavoriteFolder(owner, (Guid)defaultFolderId, subClass, name);
            Add(f);
            return f;
        }

        IFavoriteFolder IFavoriteFolders.Find(object id)
        {
            return Find((Guid)id);
        }

        /// <summary>
        /// Linear scan that returns the first folder whose UID matches, or null; its cost grows
        /// with the number of folders.
        /// </summary>
        public IFavoriteFolder Find(Guid id)
        {
            foreach (FavoriteFolder folder in this)
            {
                if (folder.UID == id)
                {
                    return folder;
                }
            }

            return null;
        }

        #endregion

        #region Implements IMobileReadSync

        /// <summary>
        /// Reports FullBackup as the sync method, and read and write as both supported.
        /// </summary>
        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.FullBackup; }
        }

        public SyncState SyncState
        {
            get { return this.syncState; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Read | MobileSyncSupports.Write; }
        }

        #endregion

        #region Implements IFavoriteFolders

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

        /// <summary>
        /// Exposes the version counter kept by the DataItemList base.
        /// </summary>
        int IMobileReadSync.SyncVersion
        {
            get { return base.SyncVersion; }
        }
    }
}
