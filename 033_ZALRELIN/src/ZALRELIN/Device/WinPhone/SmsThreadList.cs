/*
 * Keeps the SMS threads of one SMSManager and hands out new thread ids from a counter. Lookups are
 * linear scans by id or by number list. New threads get the next counter value whatever id is
 * passed, and the explicit ISmsThreadList members forward to the base list. Saving through either
 * Save overload is not supported.
 */
using System;
using System.Collections.Generic;

using ZALRELIN.Device;
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.WinPhone.Serialization;

namespace ZALRELIN.Device.WinPhone {
    internal class SmsThreadList : ReadSyncDataItemList<SmsThread, ISmsThread>, ISmsThreadList {
        private SMSManager owner;
        /// <summary>
        /// Holds the last id handed out. It starts at 0, so the first added thread gets 1 and the
        /// next gets 2.
        /// </summary>
        private int maxId;

        internal SmsThreadList(SMSManager owner) {
            this.owner = owner;
        }

        protected override bool OnLoad(AsyncTask task, object userState) {
            // Clearing first keeps a reload from duplicating threads already in the list.
            base.ListClear();

            MsgThreadRecord[] arrThread = null;
            if (arrThread != null) {
                foreach (MsgThreadRecord recThread in arrThread) {
                    SmsThread thread = new SmsThread(owner, recThread);
                    base.ListAdd(thread);
                    thread.AcceptChanges();
                    foreach (MsgItemRecord item in recThread.Items) {
                        SmsItem smsItem = new SmsItem(thread, item);
                        thread.Items.ListAdd(smsItem);
                        smsItem.AcceptChanges();
                    }
                }
            }
            return true;
        }

        #region ISmsThreadList Members

        ISmsThread ISmsThreadList.Find(int id) {
            return Find(id);
        }

        public SmsThread Find(int id) {
            foreach (SmsThread item in this) {
                if (item.Id == id) {
                    return item;
                }
            }
            return null;
        }

        ISmsThread ISmsThreadList.Find(string[] numbers) {
            return Find(numbers);
        }

        public SmsThread Find(string[] numbers) {
            foreach (SmsThread item in this) {
                // How number arrays are matched is left to StringUtils.StringArrayEquals.
                if (StringUtils.StringArrayEquals(item.Numbers, numbers))
                    return item;
            }
            return null;
        }

        /// <summary>
        /// The id argument only reaches the constructor. It is overwritten with ++maxId before the
        /// thread is added.
        /// </summary>
        ISmsThread ISmsThreadList.Add(int id, string[] numbers, DateTime lastTime) {
            SmsThread thread = new SmsThread(this.owner, id, numbers, lastTime);
            thread.Id = ++this.maxId;
            this.Add(thread);
            return thread;
        }

        ISmsThread ISmsThreadList.Add(int id) {
            // Fills in placeholder values: empty number, name and content, contact 0 and the
            // current local time.
            return this.Add(id, String.Empty, 0, String.Empty, String.Empty, DateTime.Now);
        }

        public SmsThread Add(int id, string number, int contactId, string name, string content, DateTime time) {
            SmsThread thread = new SmsThread(this.owner, id, number, contactId, name, content, time);
            thread.Id = ++this.maxId;
            this.Add(thread);
            return thread;
        }

        void ISmsThreadList.Clear() {
            base.Clear();
        }

        bool ISmsThreadList.Remove(ISmsThread value) {
            return base.Remove(value);
        }

        void ISmsThreadList.RemoveAt(int index) {
            base.RemoveAt(index);
        }

        ISmsThread ISmsThreadList.this[int index] {
            get { return base[index]; }
        }

        #endregion

        #region IMobileItemSync Members

        /// <summary>
        /// Both Save overloads throw, so threads cannot be written back through this list.
        /// </summary>
        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState) {
            throw new NotSupportedException();
        }

        public MobileSyncMethods SupportSyncMethods {
            get { return default(MobileSyncMethods); }
        }

        #endregion

        #region IMobileListItemSync Members

        public IAsyncTask Save(SyncCompletedHandler completed, object userState) {
            throw new NotSupportedException();
        }

        #endregion
    }
}
