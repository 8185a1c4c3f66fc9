/*
 * Calendar collection for a CalendarManager, built on DataItemList. Add creates a calendar with a
 * random id, Find scans linearly by id, and the explicit interface members forward to the base
 * list. The list's own sync state changes only through Reset.
 */
using System;
using ZALRELIN.Data;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iTunesBackup
{
    internal class CalendarList : DataItemList<Calendar, ICalendar>, ICalendarList
    {
        private CalendarManager owner;

        private SyncState syncState;

        internal CalendarList(CalendarManager owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Sets Unloaded and empties the list in one step.
        /// </summary>
        internal void Reset()
        {
            this.syncState = SyncState.Unloaded;
            this.ListClear();
        }
		
		public MobileSyncMethods SupportSyncMethods { get { return MobileSyncMethods.Item; } }
		
        public SyncState SyncState { get { return syncState; } }
		
        public MobileSyncSupports SyncSupports { get { return MobileSyncSupports.Read | MobileSyncSupports.Write; } }
		
		public ICalendar Add()
        {
            Calendar item = new Calendar(owner);
            this.Add(item);
            return item;
        }

        /// <summary>
        /// Returns the first calendar with a matching id, or null; the cost grows with list length.
        /// </summary>
        public ICalendar Find(int id)
        {
            foreach (Calendar note in this)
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

        /// <summary>
        /// Forwards to the base list, so removal goes through the base list's own handling.
        /// </summary>
        void ICalendarList.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        ICalendar ICalendarList.this[int index]
        {
            get { return base[index]; }
        }

        /// <summary>
        /// Gives the read-sync interface the base list's SyncVersion, which CalendarManager adds to
        /// the events list's version.
        /// </summary>
        int IMobileReadSync.SyncVersion
        {
            get { return this.SyncVersion; }
        }
    }
}
