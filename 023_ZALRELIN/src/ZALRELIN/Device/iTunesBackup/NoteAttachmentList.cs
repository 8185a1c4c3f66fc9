/*
 * Holds the attachments of one NoteItem and tracks their sync state. Add builds a NoteAttachment
 * with a random id and appends it, and Find scans for an id. Reset and the OnLoad completion
 * handler move the state between NoSync, Synced and SyncError. The explicit INoteAttachmentList
 * members forward to the indexer and RemoveAt inherited from DataItemList.
 */
using System;
using ZALRELIN;

namespace ZALRELIN.Device.iTunesBackup
{
    class NoteAttachmentList : DataItemList<NoteAttachment, INoteAttachment>, INoteAttachmentList
    {
        private NoteItem owner;

        /// <summary>
        /// Starts at NoSync. Reset, OnLoad and the internal SyncState setter are the only places
        /// that change it.
        /// </summary>
        private SyncState syncState = SyncState.NoSync;
        internal NoteAttachmentList(NoteItem owner) { this.owner = owner; }

        /// <summary>
        /// Returns the list to its initial empty, unsynced state; both steps are needed so the
        /// state never claims Synced for an empty list.
        /// </summary>
        internal void Reset()
        {
            syncState = SyncState.NoSync;
            this.ListClear();
        }

        #region INoteAttachment

        public INoteAttachment Add(string fileName)
        {
            NoteAttachment na = new NoteAttachment(this.owner, fileName);
            base.Add(na);
            return na;
        }

        /// <summary>
        /// Linear scan that returns the first attachment with a matching id, or null when none
        /// matches or the list is empty.
        /// </summary>
        public INoteAttachment Find(int id)
        {
            foreach (NoteAttachment item in this)
            {
                if (item.Id == id)
                    return item;
            }
            return null;
        }


        #endregion

        #region IMobileSyncLocation
        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Any result other than Completed, including cancellation, is recorded as SyncError.
        /// </summary>
        void OnLoad(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == SyncResult.Completed)
            {
                this.syncState = SyncState.Synced;
            }
            else
            {
                this.syncState = SyncState.SyncError;
            }
        }
        #endregion


        #region IMobileSync
        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            // Forwards with no per-item callback.
            return Save(completed, null, userState);
        }

        public IAsyncTask Save(SyncCompletedHandler completed, SyncItemCompletedHandler itemCallback, object userState)
        {
            throw new NotImplementedException();
        }

        public AsyncTask GetSaveTask(SyncCompletedHandler completed, SyncItemCompletedHandler itemCallback, object userState)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region IMobileSync 成员

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.All; }
        }

        public SyncState SyncState
        {
            get { return syncState; }
            internal set { syncState = value; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Read; }
        }

        #endregion

        #region INoteAttachmentList 成员

        void INoteAttachmentList.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        INoteAttachment INoteAttachmentList.this[int index]
        {
            get { return this[index]; }
        }

        #endregion
    }
}
