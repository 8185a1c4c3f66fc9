/*
 * Bookmark collection for a BookmarkManager, built on DataItemList. Items arrive from
 * BookmarkDBParseTask through ListAdd or from the two Add overloads here. Find scans linearly by
 * id. The explicit interface members forward to the base list, and the list's own sync state
 * changes only through Reset.
 */
using System;
using ZALRELIN.Data;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iTunesBackup
{
    internal class BookmarkList : DataItemList<Bookmark, IBookmark>, IBookmarkList
    {
        private BookmarkManager owner;

        private SyncState syncState;

        internal BookmarkList(BookmarkManager owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Returns the list to Unloaded and empties it with ListClear, the same call the managers
        /// use before a load.
        /// </summary>
        internal void Reset()
        {
            this.syncState = SyncState.Unloaded;
            this.ListClear();
        }
		
		public MobileSyncMethods SupportSyncMethods { get { return MobileSyncMethods.Item; } }
		
        public SyncState SyncState { get { return syncState; } }
		
        public MobileSyncSupports SyncSupports { get { return MobileSyncSupports.Read | MobileSyncSupports.Write; } }
		
		/// <summary>
		/// The owner-only constructor puts its random id on a default record, which the given
		/// record then replaces. This item therefore carries whatever id the new BaseBookmarkRecord
		/// holds.
		/// </summary>
		public IBookmark Add(string title, string url, int parentId, BookmarkType type)
        {
            BaseBookmarkRecord record = new BaseBookmarkRecord();
            record.title = title;
            record.parentid = parentId;
            record.url = url;
            record.type = type;
            Bookmark item = new Bookmark(owner, record);
            this.Add(item);
            return item;
        }

		/// <summary>
		/// Goes through the owner-only constructor, so the item keeps its random id.
		/// </summary>
		public IBookmark Add()
        {
            Bookmark item = new Bookmark(owner);
            this.Add(item);
            return item;
        }

        /// <summary>
        /// Returns the first bookmark with a matching id, or null; the cost grows with list length.
        /// </summary>
        public IBookmark Find(int id)
        {
            foreach (Bookmark note in this)
            {
                if (note.Id == id)
                {
                    return note;
                }
            }
            return null;
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        void IBookmarkList.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        void IBookmarkList.Clear()
        {
            this.Clear();
        }

        IBookmark IBookmarkList.this[int index]
        {
            get { return base[index]; }
        }

        /// <summary>
        /// Gives the read-sync interface the base list's SyncVersion, which BookmarkManager also
        /// reports as its own.
        /// </summary>
        int IMobileReadSync.SyncVersion
        {
            get { return this.SyncVersion; }
        }
    }
}
