/*
 * Holds the notes of a NotesManager. Add creates a note from a title and content, or an empty note
 * with a random id, and appends it. Find scans the list by id, and Reset empties it. The explicit
 * interface members forward to the indexer, RemoveAt and SyncVersion inherited from DataItemList.
 */
using System;
using ZALRELIN.Device;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iTunesBackup
{
    class NoteItemList : DataItemList<NoteItem, INoteItem>, INoteItemList
    {
        private NotesManager owner;

        /// <summary>
        /// Only Reset changes this value in this class, so it reads NoSync unless it was set
        /// elsewhere through the base list.
        /// </summary>
        private SyncState syncState = SyncState.NoSync;
        internal NoteItemList(NotesManager owner) { this.owner = owner; }

        internal void Reset()
        {
            syncState = SyncState.NoSync;
            this.ListClear();
        }

        #region IMobileSync
        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.None; }
        }

        public SyncState SyncState
        {
            get { return syncState; }
        }
        #endregion

        #region INoteItemList 成员

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.ReadWrite; }
        }


        /// <summary>
        /// Both timestamps receive the same local DateTime.Now value. Unlike Add(), no random id is
        /// assigned here; the record keeps the id that BaseNoteRecord starts with.
        /// </summary>
        public INoteItem Add(string title, string content)
        {
            BaseNoteRecord record = new BaseNoteRecord();
            record.title = title;
            record.content = content;
            record.createTime = record.modifiedTime = DateTime.Now;
            NoteItem item = new NoteItem(owner, record);
            Add(item);
            return item;
        }

        public INoteItem Add()
        {
            // The NoteItem constructor assigns a random id; title, content and times keep the
            // record's defaults.
            NoteItem item = new NoteItem(owner);
            Add(item);
            return item;
        }

        /// <summary>
        /// Linear scan that returns the first note whose id matches, or null. NoteDBParseTask
        /// relies on this to skip duplicate records.
        /// </summary>
        public INoteItem Find(int id)
        {
            foreach (NoteItem item in this)
            {
                if (item.Id == id)
                    return item;
            }
            return null;
        }


        #endregion

        #region 保存
        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IMobileSyncLocation
        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region IMobileSync
        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region INoteItemList 成员

        void INoteItemList.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        INoteItem INoteItemList.this[int index]
        {
            get { return this[index]; }
        }

        #endregion



        #region IMobileSync 成员


        /// <summary>
        /// Exposes the inherited SyncVersion; NotesManager reads the same counter through a cast to
        /// DataItemListInternal.
        /// </summary>
        int IMobileReadSync.SyncVersion
        {
            get { return this.SyncVersion; }
        }

        #endregion
    }
}
