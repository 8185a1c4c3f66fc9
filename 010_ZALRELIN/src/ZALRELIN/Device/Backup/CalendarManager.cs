/*
 * Coordinates the calendar list and the event list of a backup device as one sync unit. Load and
 * Save each run both lists' tasks under one MultiAsyncTask, and the manager's own SyncState moves
 * from Syncing to Completed or Failed when the load finishes. PrepareSave chooses how to get ready
 * for writing by purpose: nothing for a merge, a load for an update unless already loaded, and a
 * full clear for an overwrite.
 */
using System;

using ZALRELIN.Device;

namespace ZALRELIN.Device.Backup
{
    class CalendarManager : ICalendarManager
    {
        /// <summary>
        /// Internal so the two lists can reach the device's FileManager through their owner.
        /// </summary>
        internal BackupDevice device;

        private SyncState syncState;
        private CalendarList calendarList;
        private CalendarEventList calendarEventList;

        public CalendarManager(BackupDevice device)
        {
            this.device = device;
            this.calendarList = new CalendarList(this);
            this.calendarEventList = new CalendarEventList(this);
        }

        #region ICalendarManager Members

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            syncState = SyncState.Syncing;

            // OnLoaded is the multi-task's own handler and sets the final state; the caller's
            // completed handler is passed alongside it.
            MultiAsyncTask multiTask = new MultiAsyncTask(
                new SyncCompletedHandler(OnLoaded),
                completed,
                null,
                userState);

            // The lists' load tasks get no callbacks of their own; completion is reported only
            // through the multi-task.
            multiTask.Add((calendarList as ReadSyncDataItemList<Calendar, ICalendar>).GetLoadTask(null, null));
            multiTask.Add((calendarEventList as ReadSyncDataItemList<CalendarEvent, ICalendarEvent>).GetLoadTask(null, null));

            multiTask.Start();
            return multiTask;
        }

        private void OnLoaded(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == SyncResult.Success)
            {
                syncState = SyncState.Completed;
            }
            else
            {
                syncState = SyncState.Failed;
            }
        }

        public SyncState SyncState
        {
            get { return syncState; }
        }

        public int SyncVersion
        {
            // Sum of both lists' versions, so a change in either list changes the manager's
            // version; for example 4 and 7 give 11.
            get { return (calendarList as DataItemListInternal).SyncVersion + (calendarEventList as DataItemListInternal).SyncVersion; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.ReadAndWrite; }
        }

        /// <summary>
        /// Empties both lists in memory without loading first, marks each as synced and bumps its
        /// version so the change shows, then reports success at once through a DummyAsyncTask.
        /// Nothing is written to the device here.
        /// </summary>
        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {
            calendarList.ListClear();
            (calendarList as ReadSyncDataItemList<Calendar, ICalendar>).SyncState = SyncState.Completed;
            (calendarList as DataItemListInternal).IncVersion();

            calendarEventList.ListClear();
            (calendarEventList as ReadSyncDataItemList<CalendarEvent, ICalendarEvent>).SyncState = SyncState.Completed;
            (calendarEventList as DataItemListInternal).IncVersion();

            syncState = SyncState.Completed;
            return new DummyAsyncTask(true, callback, userState);
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            switch (purpose)
            {
                case PurposeOfPrepareSave.Merge:
                    return new DummyAsyncTask(true, completed, userState);
                case PurposeOfPrepareSave.Update:

                    // Skips loading when a previous Load has already completed.
                    if ((this as ICalendarManager).SyncState == SyncState.Completed)
                    {
                        return new DummyAsyncTask(true, completed, userState);
                    }
                    else
                    {
                        return (this as ICalendarManager).Load(completed, userState);
                    }
                case PurposeOfPrepareSave.Overwrite:
                    return (this as ICalendarManager).ClearAll(completed, userState);
                default:
                    // Any other purpose value is rejected.
                    throw new ArgumentOutOfRangeException("Purpose");
            }
        }

        public IAsyncTask CheckSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            // No check task is produced; callers get null.
            return null;
        }

        public ICalendarList Calendars
        {
            get { return calendarList; }
        }

        public ICalendarEventList Events
        {
            get { return calendarEventList; }
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.RetentionSync; }
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            // Both list saves are added before Start, and the caller's handler is tied to the
            // combined task.
            MultiAsyncTask task = new MultiAsyncTask(completed, userState);

            task.Add(calendarList.Save(null, null));
            task.Add(calendarEventList.Save(null, null));

            task.Start();
            return task;
        }

        public IStatItem StatItem
        {
            // Statistics come from the event list only; calendars are not counted.
            get { return (calendarEventList as ReadSyncDataItemList<CalendarEvent, ICalendarEvent>).StatItem; }
        }

        public IAsyncTask LoadStat(SyncCompletedHandler completed, object userState)
        {
            return (calendarEventList as ReadSyncDataItemList<CalendarEvent, ICalendarEvent>).LoadStat(completed, userState);
        }

        #endregion
    }
}
