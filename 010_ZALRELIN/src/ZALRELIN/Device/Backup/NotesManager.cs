/*
 * Coordinates the notes stored on the backup device and keeps its own SyncState beside the note
 * list's state. Load and Save each wrap the note list's task in a MultiAsyncTask. PrepareSave,
 * depending on its purpose, does nothing, loads if needed, or clears everything. The statistics
 * and the sync version come from the note list through casts to its base types.
 */
namespace ZALRELIN.Device.Backup
{
    internal class NotesManager : INotesManager
    {
        private BackupDevice device;

        /// <summary>
        /// Keeps its default value until Load or ClearAll sets it.
        /// </summary>
        private SyncState syncState;
        private NoteItemList notes;

        public NotesManager(BackupDevice device)
        {
            this.device = device;
            this.notes = new NoteItemList(this);
        }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            // Set to Working before the task starts; OnLoaded later moves it to Clean on Successed
            // and to Error otherwise.
            this.syncState = SyncState.Working;

            MultiAsyncTask task = new MultiAsyncTask(OnLoaded, completed, null, userState);
            // The list's own load task gets null for its handler and state, so its outcome is
            // reported through the outer task.
            task.Add((this.notes as ReadSyncDataItemList<NoteItem, INoteItem>).GetLoadTask(null, null));

            task.Start();

            return task;
        }

        private void OnLoaded(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == SyncResult.Successed)
            {
                this.syncState = SyncState.Clean;
            }
            else
            {
                this.syncState = SyncState.Error;
            }
        }

        #region IMobilePrepareSaveSync Members

        public SyncState SyncState
        {
            get { return this.syncState; }
        }

        public int SyncVersion
        {
            get { return (this.notes as DataItemListInternal).SyncVersion; }
        }

        /// <summary>
        /// 仅支持全部删除和手机端修改
        /// </summary>
        public MobileSyncSupports SyncSupports
        {
            get
            {
                return MobileSyncSupports.ClearAll | MobileSyncSupports.MobileModify;
            }
        }

        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {
            // Clears the list in memory, marks both the list and the manager Clean, and bumps the
            // list version so SyncVersion changes. No device I/O happens, and the dummy task
            // completes with true.
            this.notes.ListClear();
            (this.notes as ReadSyncDataItemList<NoteItem, INoteItem>).SyncState = SyncState.Clean;
            (this.notes as DataItemListInternal).IncVersion();
            this.syncState = SyncState.Clean;

            return new DummyAsyncTask(true, callback, userState);
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            switch (purpose)
            {
                case PurposeOfPrepareSave.Mobile:
                    // do nothing
                    return new DummyAsyncTask(true, completed, userState);

                case PurposeOfPrepareSave.Pc:
                    // Only a Clean manager skips loading; a Working or Error state starts a new
                    // Load.
                    if (this.SyncState == SyncState.Clean)
                    {
                        //
                        // already loaded, return dummy task directly
                        //
                        return new DummyAsyncTask(true, completed, userState);
                    }

                    return this.Load(completed, userState);

                case PurposeOfPrepareSave.ClearAll:
                    return this.ClearAll(completed, userState);

                default:
                    // Any other purpose throws, with "Purpose" given as the parameter name.
                    throw new System.ArgumentOutOfRangeException("Purpose");
            }
        }

        public IAsyncTask CheckSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            // Returns null rather than a task, so callers must allow for null.
            return null;
        }

        #endregion

        #region INotesManager Members

        public BackupDevice Device
        {
            get { return this.device; }
        }

        public INoteItemList Notes
        {
            get { return this.notes; }
        }

        #endregion

        #region IMobileResManager Members

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.Asynchronous; }
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            MultiAsyncTask task = new MultiAsyncTask(completed, userState);

            // The list's save gets null for its handler and state, and its result reaches the
            // caller through the outer task.
            task.Add(this.notes.Save(null, null));

            task.Start();

            return task;
        }

        #endregion

        #region IMobileStatistics Members

        public IStatItem StatItem
        {
            // StatItem and LoadStat both reach the note list through its ReadSyncDataItemList
            // base.
            get { return (this.notes as ReadSyncDataItemList<NoteItem, INoteItem>).StatItem; }
        }

        public IAsyncTask LoadStat(SyncCompletedHandler completed, object userState)
        {
            return (this.notes as ReadSyncDataItemList<NoteItem, INoteItem>).LoadStat(completed, userState);
        }

        #endregion
    }
}
