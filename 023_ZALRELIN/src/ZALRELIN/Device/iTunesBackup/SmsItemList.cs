/*
 * A message list that serves either one thread or the whole device's message set. A thread list
 * takes its owner and manager from the thread; the all-messages list has neither and its
 * LoadAllMsg is true. Load starts a LoadSMSItemListTask on this list. OnItemChanged keeps the
 * thread's record numbers in step with its messages: removing a message drops a number nothing
 * uses any more, and a send state of Success adds a number not yet present. Add gives each new
 * message a running order number and the next manager-wide message id.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Common;
using ZALRELIN.Device.DeviceManage;

namespace ZALRELIN.Device.iTunesBackup
{
    class SmsItemList : DataItemList<SmsItem, ISmsItem>, ISmsItemList
    {
        #region Constructor
        SMSManager smsManager;

        SmsThread owner;

        /// <summary>
        /// Starts at No. SMSManager.SMSCount reads it, and it is changed through the internal
        /// setter.
        /// </summary>
        SyncState syncState = SyncState.No;

        /// <summary>
        /// Per-list counter, so order numbers start at 1 in each list.
        /// </summary>
        int autoId = 0;
        private bool isLoadAll;


        internal SmsItemList(SmsThread thread)
        {
            this.owner = thread;
            smsManager = thread.Owner;
            this.isLoadAll = false;
            this.owner = thread;
        }

        /// <summary>
        /// In this all-messages list, owner and smsManager stay null. Add dereferences owner,
        /// so it would throw here.
        /// </summary>
        internal SmsItemList(SMSManager smsManager)
        {
            this.isLoadAll = true;
        }
        #endregion

        #region Load Implementation
        /// <summary>
        /// Starts loading at once and returns the running task; completion is reported through
        /// callback.
        /// </summary>
        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            LoadSMSItemListTask task = new LoadSMSItemListTask(this, false, callback, userState);
            task.Start();
            return task;
        }
        
        #endregion

        #region Operation
        ISmsItem ISmsItemList.Find(int id)
        {
            return this.Find(id);
        }

        /// <summary>
        /// A linear scan that returns the first message with the id, or null.
        /// </summary>
        public SmsItem Find(int id)
        {
            foreach (SmsItem item in this)
            {
                if (item.Id == id)
                    return item;
            }
            return null;
        }
        #endregion

        #region OnItemChanged
        /// <summary>
        /// The base handler always runs. For the all-messages list, where owner is null, nothing
        /// else happens.
        /// </summary>
        protected override void OnItemChanged(DataItemChangeEventArgs e)
        {
            base.OnItemChanged(e);
            if (owner == null) return;
            SmsItem smsItem = (SmsItem)e.DataItem;
            List<string> numbers = null;
            string number = string.Empty;
            switch (e.Action)
            {
                // Record.numbers is always replaced with a new array, even when nothing was
                // removed. The stillUsed scan skips the removed item by reference, so the result
                // is the same whether or not it is still in the list. For example, with numbers
                // [A, B], removing a message to B while another message to B remains keeps [A, B].
                case DataItemAction.Remove:
                    // On a remove, the first number that matches the removed message's number by
                    // phone-number comparison is dropped from the thread, unless another message
                    // in the thread still has that number.
                    numbers = new List<string>(owner.Record.numbers);
                    // List.Find returns null when nothing matches, which the IsNullOrEmpty check
                    // below handles.
                    number = numbers.Find(
                        delegate(string value)
                        {
                            return PhoneNumberUtils.compare(value, smsItem.Number, true);
                        }
                    );
                    bool stillUsed = false;
                    foreach (SmsItem item in this)
                    {
                        if (!object.ReferenceEquals(item, smsItem)
                            && PhoneNumberUtils.compare(item.Number, smsItem.Number, true))
                        {
                            stillUsed = true;
                            break;
                        }
                    }
                    if (!string.IsNullOrEmpty(number) && !stillUsed)
                    {
                        numbers.Remove(number);
                    }
                    owner.Record.numbers = numbers.ToArray();
                    break;
                // Only a send state of Success changes the numbers, and a message with no number
                // returns early.
                case DataItemAction.ModifyState:
                    if (smsItem.SendState == SmsSendState.Success)
                    {
                        if (string.IsNullOrEmpty(smsItem.Number)) return;
                        numbers = new List<string>(owner.Record.numbers);
                        number = numbers.Find(
                            delegate(string value)
                            {
                                // If either value contains ';', it is matched only as an exact
                                // case-insensitive string; otherwise a phone-number comparison is
                                // used. For example, "A;B" matches only "a;b" and never a single
                                // number.
                                return !value.Contains(";")
                                    && !smsItem.Number.Contains(";")
                                    ? PhoneNumberUtils.compare(value, smsItem.Number, true) 
                                    : string.Equals(value, smsItem.Number, StringComparison.InvariantCultureIgnoreCase);
                            }
                        );
                        if (string.IsNullOrEmpty(number))
                        {
                            numbers.Add(smsItem.Number);
                        }
                        owner.Record.numbers = numbers.ToArray();
                    }
                    break;
                case DataItemAction.Update:
                    default:
                    break;
            }
        }
        #endregion
        #region Save Implementation
        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            return this.Save(callback, null, userState);
        }
        public IAsyncTask Save(SyncCompletedHandler completed, SyncItemCompletedHandler itemCallback, object userState)
        {
            return null;
        }


        #endregion

        #region Comparer
        /// <summary>
        /// Earlier time first, with equal times ordered by autoid. For example, two messages at the
        /// same second with autoid 2 and 5 give a negative result.
        /// </summary>
        private int TimeComparer(SmsItem a, SmsItem b)
        {
            int tmp = a.Time.CompareTo(b.Time);
            if (tmp == 0) tmp = a.autoid.CompareTo(b.autoid);
            return tmp;
        }
        #endregion

        //---------- ISmsItemList Members ----------
        #region Member of ISmsItemList
        public SmsItem Add(SmsType smsType, string number, string body)
        {
            // Needs a non-null owner. autoid comes from this list's counter, and the Id then
            // replaces the random id from the SmsItem constructor with ++maxMsgId, shared by the
            // manager across all threads. For example, with maxMsgId 7 the new message gets 8.
            SmsItem i = new SmsItem(owner, number, body, smsType);
            i.autoid = ++autoId;
            i.Id = ++owner.Owner.maxMsgId;
            this.Add(i);
            return i;
        }
        ISmsItem ISmsItemList.Add(SmsType smsType, string number, string body)
        {
            return this.Add(smsType, number, body);
        }
        #endregion

        //---------- IMobileSync Members ----------
        #region IMobileSync Members

        #region Properties
        public MobileSyncMethods SupportSyncMethods { get { return MobileSyncMethods.Async | MobileSyncMethods.Enumerate; } }
        int IMobileReadSync.SyncVersion { get { return base.SyncVersion; } }


        /// <summary>
        /// Read by SMSManager.SMSCount to decide whether this list's count can be used.
        /// </summary>
        public SyncState SyncState
        {
            get { return syncState; }
            internal set { syncState = value; }
        }
        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.FileOperation; }
        }

        public SmsThread Owner { get { return owner; } }

        /// <summary>
        /// True only for the list built with the SMSManager constructor.
        /// </summary>
        public bool LoadAllMsg { get { return isLoadAll; } }


        #endregion
        #endregion

        //---------- IDataItemList Members ----------
        #region Mamber of IDataItemList
        void ISmsItemList.Clear()
        {
            base.Clear();
        }

        bool ISmsItemList.Remove(ISmsItem value)
        {
            return base.Remove(value);
        }

        void ISmsItemList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        ISmsItem ISmsItemList.this[int index]
        {
            get { return base[index]; }
        }
        #endregion
   }
}
