/*
 * Holds the conversation threads of an SMSManager. Load always starts a LoadSMSThreadListTask with
 * forceReload set. Add creates a thread with a per-list order number and the next manager-wide
 * thread id, copies the caller's numbers and loads names. Find matches either by id or by the
 * whole number array. TimeComparer orders threads by time, filling in a missing thread time from
 * the latest of its messages.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device.DeviceManage;

namespace ZALRELIN.Device.iTunesBackup
{
    class SmsThreadList : DataItemList<SmsThread, ISmsThread>, ISmsThreadList
    {
        #region Constructor
        SMSManager owner;
        SyncState syncState = SyncState.No;

        /// <summary>
        /// Per-list counter, so thread order numbers start at 1. TimeComparer uses them as a
        /// tie-break.
        /// </summary>
        int autoid = 0;
        internal SmsThreadList(SMSManager owner)
        {
            this.owner = owner;
        }
        #endregion

        #region Load Implementation
        /// <summary>
        /// Always forces a reload and starts the task at once. GetLoadTask returns a task that has
        /// not started, so a caller can choose forceReload and start it itself.
        /// </summary>
        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            AsyncTask task = this.GetLoadTask(true, callback, userState);
            task.Start();
            return task;
        }

        public AsyncTask GetLoadTask(bool forceReload, SyncCompletedHandler callback, object userState)
        {
            return new LoadSMSThreadListTask(this, forceReload, callback, userState);
        }
        #endregion

        #region Save Implementation
        public IAsyncTask Save(SyncCompletedHandler callback, object userStat)
        {
            return this.Save(callback, null, null);
        }

        public IAsyncTask Save(SyncCompletedHandler completed, SyncItemCompletedHandler itemCallback, object userState)
        {
            return null;
        }

        public AsyncTask GetSaveTask(SyncCompletedHandler completed, SyncItemCompletedHandler itemCallback, object userState)
        {
            return null;
        }
        #endregion

        #region Comparer
        /// <summary>
        /// Comparing has a side effect: a thread whose Time is MinValue gets Time set to the latest
        /// time among its messages, and a thread with no messages stays at MinValue. For example, a
        /// thread with messages at 09:00 and 10:30 becomes 10:30 and sorts after one stamped 10:00.
        /// Equal times fall back to autoid.
        /// </summary>
        private int TimeComparer(SmsThread a, SmsThread b)
        {
            if (a.Time == DateTime.MinValue && a.Items != null)
            {
                DateTime maxDateTime = DateTime.MinValue;
                foreach (ISmsItem item in a.Items)
                {
                    if (item.Time > maxDateTime) maxDateTime = item.Time;
                }
                a.Time = maxDateTime;
            }
            if (b.Time == DateTime.MinValue && b.Items != null)
            {
                DateTime maxDateTime = DateTime.MinValue;
                foreach (ISmsItem item in b.Items)
                {
                    if (item.Time > maxDateTime) maxDateTime = item.Time;
                }
                b.Time = maxDateTime;
            }
            int tmp = a.Time.CompareTo(b.Time);
            if (tmp == 0) tmp = a.autoid.CompareTo(b.autoid);
            return tmp;
        }
        #endregion

        //---------- ISmsThreadList Members ----------
        #region Member of ISmsThreadList

        ISmsThread ISmsThreadList.Find(int id)
        {
            return this.Find(id);
        }

        public SmsThread Find(int id)
        {
            foreach (SmsThread i in this)
            {
                if (i.Id == id) return i;
            }
            return null;
        }

        ISmsThread ISmsThreadList.Find(string[] numbers)
        {
            return this.Find(numbers);
        }

        /// <summary>
        /// Returns the first thread whose Numbers StringUtils.StringArrayEquals accepts for the
        /// given array, or null.
        /// </summary>
        public SmsThread Find(string[] numbers)
        {
            foreach (SmsThread i in this)
            {
                if (StringUtils.StringArrayEquals(i.Numbers, numbers))
                    return i;
            }
            return null;
        }

        /// <summary>
        /// Uses an empty number list and the current local time.
        /// </summary>
        public ISmsThread Add(int id)
        {
            return this.Add(id, new string[0], DateTime.Now);
        }

        ISmsThread ISmsThreadList.Add(int id, string[] numbers, DateTime lastTime)
        {
            return this.Add(id, numbers, lastTime);
        }
        public SmsThread Add(int id, string[] numbers, DateTime lastTime)
        {
            SmsThread t = new SmsThread(owner);
            t.autoid = ++autoid;

            // The new thread's id is always one past owner.maxThreadId, whatever id is passed in.
            t.Id = ++owner.maxThreadId;

            // The caller's array is cloned, so later edits to it do not reach the thread. A null
            // array leaves the record's numbers as they were. LoadNames runs after this so it sees
            // the numbers.
            if (numbers != null)
                t.Record.numbers = (string[])numbers.Clone();
            t.LoadNames();

            // lastTime is set before ListAdd, so TimeComparer sees a set time and does not fill
            // one in from the messages.
            t.Time = lastTime;
            base.ListAdd(t);

            return t;
        }
        #endregion




        //---------- IMobileSync Members ----------
        #region IMobileSync Members
        #region Properties
        public SMSManager Owner { get { return owner; } }
        public MobileSyncMethods SupportSyncMethods { get { return MobileSyncMethods.Async | MobileSyncMethods.Enumerate; } }

        public SyncState SyncState
        {
            get { return syncState; }
            internal set { syncState = value; }
        }
        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.FileOperation; }
        }
        #endregion
        #endregion

        //---------- IDataItemList Members ----------
        #region Mamber of IDataItemList
        void ISmsThreadList.Clear()
        {
            base.Clear();
        }

        bool ISmsThreadList.Remove(ISmsThread value)
        {
            return base.Remove(value);
        }

        void ISmsThreadList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        ISmsThread ISmsThreadList.this[int index]
        {
            get { return base[index]; }
        }
        int IMobileReadSync.SyncVersion { get { return base.SyncVersion; } }
        #endregion
   }
}
