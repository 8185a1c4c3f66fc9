/*
 * Holds the SMS threads of one SMSManager and rebuilds them from stored content when loaded.
 * OnLoad clears the list, then creates a thread for each record and a message for each of its
 * items, accepting changes on each so freshly loaded data counts as unchanged. New threads get ids
 * from a counter kept at or above every loaded id. Both Find overloads scan in list order.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using ZALRELIN.Device.Backup;
using ZALRELIN.Tasks;
using ZALRELIN.Common;

namespace ZALRELIN.Device.BlackBerry
{
    internal class SmsThreadList : ReadSyncDataItemList<SmsThread, ISmsThread>, ISmsThreadList
    {
        private SMSManager owner;
        /// <summary>
        /// Holds the highest thread id seen. OnLoad and each Add raise it, and ListClear does not
        /// reset it, so ids keep growing across reloads.
        /// </summary>
        private int maxId = 0;

        internal SmsThreadList(SMSManager owner)
        {
            this.owner = owner;
        }

        protected override bool OnLoad(AsyncTask task, object userState)
        {
            // Clearing first makes a reload replace the threads instead of appending to them.
            this.ListClear();
            Serialization .MsgThreadRecord[] threadRecords = this.owner.Device.FileManager.LoadContent<Serialization.MsgThreadRecord>();
            // A null result leaves the list empty and OnLoad still returns true.
            if (threadRecords != null)
            {
                foreach (Serialization.MsgThreadRecord threadRecord in threadRecords)
                {
                    SmsThread thread = new SmsThread(this.owner, threadRecord);
                    this.ListAdd(thread);
                    // Tracks the largest loaded id, so after loading ids 4, 9 and 2 the next added
                    // thread gets 10.
                    if (thread.Id > this.maxId)
                        this.maxId = thread.Id;
                    // Accepts the thread's changes so a loaded thread is not seen as new or
                    // modified.
                    thread.AcceptChanges(); 
                    // threadRecord.Items must not be null. Each message is added with ListAdd and
                    // then accepted, like its thread.
                    foreach (Serialization.MsgItemRecord msgRecord in threadRecord.Items)
                    {
                        SmsItem smsItem = new SmsItem(thread, msgRecord);
                        thread.Items.ListAdd(smsItem);
                        smsItem.AcceptChanges();
                    }
                }
            }
            return true;
        }

        #region ISmsThreadList Members

        ISmsThread ISmsThreadList.Find(int id)
        {
            return this.Find(id);
        }

        public SmsThread Find(int id)
        {
            foreach (SmsThread thread in this)
            {
                if (thread.Id == id)
                    return thread;
            }
            return null;
        }

        ISmsThread ISmsThreadList.Find(string[] numbers)
        {
            return this.Find(numbers);
        }

        /// <summary>
        /// Compares number arrays with StringUtils.StringArrayEquals and returns the first matching
        /// thread in list order, or null.
        /// </summary>
        public SmsThread Find(string[] numbers)
        {
            foreach (SmsThread thread in this)
            {
                if (StringUtils.StringArrayEquals(thread.Numbers, numbers))
                    return thread;
            }
            return null;
        }

        /// <summary>
        /// The id argument reaches the constructor but is overwritten right after it.
        /// </summary>
        ISmsThread ISmsThreadList.Add(int id, string[] numbers, DateTime lastTime)
        {
            SmsThread thread = new SmsThread(this.owner, id, numbers, lastTime);
            // The thread Id is taken from this list's counter, which is kept above every loaded id
            // and grows by one per call.
            thread.Id = ++this.maxId;
            this.Add(thread);
            return thread;
        }

        /// <summary>
        /// Creates a thread with an empty number, contact id 0, empty name and content and the
        /// current local time, through the typed Add below.
        /// </summary>
        ISmsThread ISmsThreadList.Add(int id)
        {
            return this.Add(id, string.Empty, 0,
               string.Empty, string.Empty, DateTime.Now);
        }

        /// <summary>
        /// As in the interface overload, the given id is replaced by the counter; after loading ids
        /// up to 9, two calls give 10 and 11.
        /// </summary>
        public SmsThread Add(int id, string number, int contactId,
            string name, string content, DateTime time)
        {
            SmsThread thread = new SmsThread(this.owner, id, number, contactId, name, content, time);
            thread.Id = ++this.maxId;
            this.Add(thread);
            return thread;
        }
        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Reports LoadFromBackup alone as the supported sync method, matching OnLoad as the way
        /// threads are filled.
        /// </summary>
        public MobileSyncMethods SupportSyncMethods { get { return MobileSyncMethods.LoadFromBackup; } }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        void ISmsThreadList.Clear()
        {
            this.Clear();
        }

        bool ISmsThreadList.Remove(ISmsThread value)
        {
            return this.Remove(value);
        }

        void ISmsThreadList.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        ISmsThread ISmsThreadList.this[int index]
        {
            get
            {
                return this[index];
            }
        }

        #endregion
    }
}
