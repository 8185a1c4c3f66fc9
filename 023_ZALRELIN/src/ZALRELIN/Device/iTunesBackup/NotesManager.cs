/*
 * Loads notes from an iTunes backup's notes database into a NoteItemList and tracks the load's
 * SyncState. Load builds a task through GetLoadTask and starts it. The worker clears the list,
 * picks the database path by iOS major version, runs NoteDBParseTask inside the same task, accepts
 * the changes, and then sets Synced or SyncError. Save, PrepareSave and ClearAll return null, and
 * Clear and SaveCompleted are completion handlers that update the list and state.
 */
using ZALRELIN.Device.Base;
using ZALRELIN.Device;



namespace ZALRELIN.Device.iTunesBackup
{
    class NotesManager : INotesManager
    {
        public NotesManager(iTunesBackupDevice device)
        {
            Device = device;
            // The constructor is the only place Notes is assigned, so the manager keeps the same
            // list object for its whole life.
            Notes = new NoteItemList(this);
        }

        #region INotesManager 成员

        public NoteItemList Notes
        {
            get;
            private set;
        }

        INoteItemList INotesManager.Notes
        {
            get { return Notes; }
        }

        #endregion

        #region IMobileResManager 成员

        public iTunesBackupDevice Device
        {
            get;
            private set;
        }

        #endregion

        #region IMobileSync
        /// <summary>
        /// Holds the enum's default value until OnLoadWorker or Clear assigns it.
        /// </summary>
        public SyncState SyncState
        {
            get;
            private set;
        }
        #endregion

        #region IMobileReadSync 成员

        public int SyncVersion
        {
            get { return ((DataItemListInternal)Notes).SyncVersion; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.ReadWrite; }
        }

        #endregion


        #region IMobileReadSync
        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            // Public loads always pass forceReload as true.
            AsyncTask task = GetLoadTask(true, completed, userState);
            task.Start();
            return task;
        }

        /// <summary>
        /// forceReload becomes the worker's userState and OnLoadWorker unboxes it as a bool; the
        /// caller's userState goes with the completed handler.
        /// </summary>
        public AsyncTask GetLoadTask(bool forceReload,SyncCompletedHandler completed, object userState)
        {
            return new AsyncTask(new AsyncTaskWorkCallback(OnLoadWorker),
                           forceReload,
                           completed, userState);
        }
        
        private bool OnLoadWorker(AsyncTask task, object userState)
        {
            // Set before any work begins, so readers can see that a load is in progress.
            SyncState = global::ZALRELIN.Device.SyncState.Syncing;

            bool forceReload = (bool)userState;
            bool r = false;

            // Each load rebuilds the list from scratch, so the id check in NoteDBParseTask only
            // filters duplicates within a single database read.
            Notes.ListClear();

            string notesDBPath = Device.BackupDiretoryInfo.NotesDBFullPath;
            // For example, a device at 9.3 has Major 9 and reads NotesDBFullPath_iOS9, while one
            // at 8.4 keeps NotesDBFullPath.
            if (Device.DeviceInfo.OSVersionCode.Major >= 9) notesDBPath = Device.BackupDiretoryInfo.NotesDBFullPath_iOS9;
            NoteDBParseTask dbParser = new NoteDBParseTask(this, notesDBPath);
            // The parser runs as a child of this task, and its boolean result decides the final
            // state.
            r = task.ExecuteTask(dbParser);

            // Changes are accepted whether or not parsing succeeded, so notes loaded before a
            // failure stay as the baseline.
            Notes.AcceptChanges();

            if (r)
            {
                SyncState = global::ZALRELIN.Device.SyncState.Synced;
            }
            else
            {
                SyncState = global::ZALRELIN.Device.SyncState.SyncError;
            }
            return r;
        }
        #endregion

        #region 删除
        // 删除
        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {
            return null;
        }

        #endregion

        #region 保存
        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            // Backup的资源不能回写同步
            return null;
        }


        #endregion

        #region IMobileSyncLocation
        /// <summary>
        /// On success the list is emptied and marked Synced. On any other result the list is left
        /// as it was and the state becomes SyncError.
        /// </summary>
        void Clear(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == SyncResult.Completed)
            {
                Notes.ListClear();
                SyncState = global::ZALRELIN.Device.SyncState.Synced;
            }
            else
            {
                SyncState = global::ZALRELIN.Device.SyncState.SyncError;
            }
        }
        #endregion

        #region IMobileSync
        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.ReadWrite; }
        }


        #endregion
        #region IMobileSync
        // 保存
        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            // Backup的资源不能回写同步
            return null;
        }

        /// <summary>
        /// Changes are accepted only after a completed save; on failure the pending changes remain
        /// on the list.
        /// </summary>
        void SaveCompleted(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == SyncResult.Completed)
            {
                Notes.AcceptChanges();
            }
        }
        #endregion
    }
}
