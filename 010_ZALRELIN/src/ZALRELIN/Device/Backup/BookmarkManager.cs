/*
 * Bookmark manager for a backup device: it keeps one BookmarkList and tracks its own SyncState
 * separately from the list's. Load runs the list's load task inside a MultiAsyncTask whose
 * OnLoaded handler sets that state. PrepareSave chooses by purpose whether to load, clear or do
 * nothing; Save wraps the list's save, and statistics are passed straight to the list.
 */
using System;
using ZALRELIN.Device;
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.Backup.Archive;

namespace ZALRELIN.Device.Backup
{
    class BookmarkManager : IBrowserMarkManager
    {
        #region Variables

        internal BackupDevice device;
        private SyncState syncState;

        private BookmarkList bookmarksList;
        #endregion

        public BookmarkManager(BackupDevice device)
        {
            this.device = device;
            // The list is given this manager, from which it can reach the device.
            bookmarksList = new BookmarkList(this);
        }

        #region IMobileReadSync
        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            // Stays Pending until OnLoaded runs; PrepareSave for ToModify treats any state other
            // than Succeeded as not loaded and loads again.
            this.syncState = SyncState.Pending;
            MultiAsyncTask task = new MultiAsyncTask(
                OnLoaded, completed, null, userState);
            // The child task has no callback of its own; its outcome reaches the caller through
            // the multi task.
            task.Add(bookmarksList.GetLoadTask(null, null));
            task.Start();
            return task;
        }

        private void OnLoaded(object sender, SyncCompletedEventArgs e)
        {
            // Any result other than Succeeded marks the manager Failed.
            if (e.Result == SyncResult.Succeeded)
                this.syncState = SyncState.Succeeded;
            else
                this.syncState = SyncState.Failed;
        }

        public SyncState SyncState
        {
            get { return syncState; }
        }
        #endregion

        #region IMobileSync
        public int SyncVersion
        {
            get { return bookmarksList.SyncVersion; }
        }

        public MobileSyncSupports SyncSupports
        {
            get
            {
                return MobileSyncSupports.Read | MobileSyncSupports.Write;
            }
        }

        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {
            // Runs at once: the list is emptied, marked loaded and its version raised, then an
            // already finished task reporting success is returned.
            bookmarksList.ListClear();
            bookmarksList.SyncState = SyncState.Succeeded;
            bookmarksList.IncVersion();

            syncState = SyncState.Succeeded;

            return new DummyAsyncTask(true, callback, userState);
        }
        #endregion

        #region IMobilePrepareSaveSync

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            switch (purpose)
            {
                case PurposeOfPrepareSave.ToCreate:
                    // A new save needs no earlier content, so nothing is loaded.
                    return new DummyAsyncTask(true, completed, userState);
                case PurposeOfPrepareSave.ToModify:
                    if (this.SyncState == SyncState.Succeeded)
                    {
                        return new DummyAsyncTask(true, completed, userState);
                    }
                    return Load(completed, userState);
                case PurposeOfPrepareSave.ToLoadAndClearOld:
                    // Clears without loading the old bookmarks first.
                    return ClearAll(completed, userState);
                default:
                    // Unknown purposes throw, with "Purpose" as the parameter name.
                    throw new ArgumentOutOfRangeException("Purpose");
            }
        }

        public IAsyncTask CheckSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            // Returns null, so callers must handle a missing task.
            return null;
        }
        #endregion

        #region IBrowserMarkManager
        public IBookmarkList Bookmarks
        {
            get { return bookmarksList; }
        }
        #endregion

        #region IMobileResManager
        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.AlwaysRead; }
        }
        #endregion

        #region IMobileWriteSync
        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            // No handler updates syncState here, so a save leaves the manager's state as it was.
            MultiAsyncTask multiTask = new MultiAsyncTask(completed, userState);
            multiTask.Add(bookmarksList.Save(null, null));
            multiTask.Start();
            return multiTask;
        }
        #endregion

        #region IMobileStatistics
        public IStatItem StatItem
        {
            get { return bookmarksList.StatItem; }
        }

        public IAsyncTask LoadStat(SyncCompletedHandler completed, object userState)
        {
            // Not wrapped in a MultiAsyncTask and does not change syncState.
            return bookmarksList.LoadStat(completed, userState);
        }
        #endregion
    }
}
