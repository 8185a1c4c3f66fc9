/*
 * Models SMS threads and their messages as in-memory records, with times kept in UTC and converted
 * to local time on each read and write. Each SmsThread owns an SmsItemList. Inserting, updating or
 * deleting in that list marks a thread that is in the Normal state as modified, and new messages
 * get increasing ids from a per-list counter. The Load and Save methods here do no I/O: they
 * return DummyAsyncTask objects, and the list's OnLoad and OnSave return true. AcceptChanges on a
 * thread also accepts changes on its message list.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.BlackBerry.Serialization;

namespace ZALRELIN.Device.BlackBerry
{
    #region SmsItemList
    /// <summary>
    /// Holds the messages of one thread. It exposes them both as SmsItem and, through explicit
    /// interface members, as ISmsItem.
    /// </summary>
    class SmsItemList : ReadWriteSyncItemList<SmsItem, ISmsItem>, ISmsItemList
    {
        #region Fields

        /// <summary>
        /// The thread that is marked modified on changes and handed to every message created by
        /// Add.
        /// </summary>
        private SmsThread thread;
        /// <summary>
        /// This value never goes down, because Clear and Remove do not lower it, so ids freed by
        /// removal are not handed out again by this list.
        /// </summary>
        private int maxId;

        #endregion

        #region Constructors

        internal SmsItemList(SmsThread thread)
        {
            this.thread = thread;
        }

        #endregion

        #region Overrideable Methods

        /// <summary>
        /// The base class runs first. Insert, update and delete then mark the owning thread
        /// modified, but only while it is Normal, so a thread in any other state keeps that state.
        /// Other actions are ignored.
        /// </summary>
        protected override void OnItemChanged(DataItemChangeEventArgs e)
        {
            base.OnItemChanged(e);

            switch (e.Action)
            {
                case DataItemAction.Insert:
                case DataItemAction.Update:
                case DataItemAction.Delete:
                    {
                        if (thread.ItemState == DataItemState.Normal)
                            thread.SetModified();
                    }
                    break;
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Returns true without reading or writing anything, because the messages exist only in
        /// this list.
        /// </summary>
        protected override bool OnLoad(AsyncTask task, object userState)
        {
            return true;
        }

        protected override bool OnSave(AsyncTask task, object userState)
        {
            return true;
        }

        #endregion

        #region ISmsItemList Members

        ISmsItem ISmsItemList.Find(int id)
        {
            return Find(id);
        }

        /// <summary>
        /// Scans the list in order and returns the first message with a matching id, or null if
        /// none matches. The `new` keyword hides the base Find.
        /// </summary>
        public new SmsItem Find(int id)
        {
            foreach (SmsItem item in this)
            {
                if (item.Id == id)
                    return item;
            }
            return null;
        }

        public SmsItem Add()
        {
            SmsItem msg = new SmsItem(thread);
            // Ids come from a per-list counter that starts at zero, so the first message added
            // gets 1. It is first raised past the messages already in the list, so an added
            // message does not reuse one of their ids.
            foreach (SmsItem item in this)
                maxId = Math.Max(maxId, item.Id);
            // Example: a list holding ids 3 and 7, with the counter at 0, raises it to 7 and gives
            // the new message 8. A second Add gives 9.
            msg.Id = ++maxId;
            // Adding through the base list raises an Insert change, so the thread is marked
            // modified when it is Normal.
            Add(msg);
            return msg;
        }

        public SmsItem Add(SmsType smsType, string number, string body)
        {
            SmsItem msg = Add();
            msg.SmsType = smsType;
            msg.Number = number;
            msg.Body = body;
            msg.Time = Util.LocalToUtc(DateTime.Now);
            // New messages are created with the Completed send state.
            msg.SendState = SmsSendState.Completed;
            return msg;
        }

        ISmsItem ISmsItemList.Add(SmsType smsType, string number, string body)
        {
            return Add(smsType, number, body);
        }

        /// <summary>
        /// Computed on every read by scanning the list. It is separate from the thread's stored
        /// UnReadCount, which this count does not change.
        /// </summary>
        public int UnreadCount
        {
            get
            {
                int cnt = 0;
                foreach (ISmsItem item in (IEnumerable<ISmsItem>)this)
                {
                    if (!item.Read)
                        cnt++;
                }
                return cnt;
            }
        }

        /// <summary>
        /// The explicit interface members below forward to the base list.
        /// </summary>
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
            get
            {
                return base[index];
            }
        }
        #endregion
    }
    #endregion

    #region SmsItem
    /// <summary>
    /// A single message whose properties read from and write to its MsgItemRecord.
    /// </summary>
    class SmsItem : DataItem<MsgItemRecord>, ISmsItem, IMobileItemSync
    {
        #region Fields

        private SmsThread thread;

        #endregion

        #region Constructors

        internal SmsItem(SmsThread thread)
        {
            this.thread = thread;
            // The record's thread id is stamped from the thread when the message is built.
            this.Record.ThreadId = thread.Id;
        }

        internal SmsItem(SmsThread thread, string toNumber, string content, SmsType smsType)
        {
            this.thread = thread;
            Record.Number = toNumber;
            Record.Content = content;
            Record.SmsType = smsType;
            Record.ThreadId = thread.Id;
        }

        /// <summary>
        /// The record is adopted as given, so its ThreadId is not changed to match the thread.
        /// </summary>
        internal SmsItem(SmsThread thread, MsgItemRecord record)
        {
            this.thread = thread;
            Record = record;
        }

        #endregion

        #region IMsgItem Members

        public int Id
        {
            get
            {
                return this.Record.Id;
            }
            internal set
            {
                this.Record.Id = value;
            }
        }

        public string Number
        {
            get
            {
                return Record.Number;
            }
            set
            {
                Record.Number = value;
            }
        }

        public string Body
        {
            get
            {
                return Record.Content;
            }
            set
            {
                Record.Content = value;
            }
        }

        public SmsType SmsType
        {
            get
            {
                return Record.SmsType;
            }
            set
            {
                Record.SmsType = value;
            }
        }

        public DateTime Time
        {
            get
            {
                // Stored in UTC and shown in local time. The setter converts back, so assigning a
                // local time and then reading it returns that local time.
                return Util.UtcToLocal(Record.Time);
            }
            set
            {
                Record.Time = Util.LocalToUtc(value);
            }
        }

        public SmsSendState SendState
        {
            get
            {
                return Record.SendState;
            }
            set
            {
                Record.SendState = value;
            }
        }

        public string ContactId
        {
            get
            {
                return Record.ContactId;
            }
            set
            {
                Record.ContactId = value;
            }
        }

        public int ThreadId
        {
            get
            {
                // Comes from the owning thread rather than the record, and is 0 when there is no
                // thread.
                return thread == null ? 0 : thread.Id;
            }
        }

        public bool Locked
        {
            get { return Record.Locked; }
            set { Record.Locked = value; }
        }

        public bool Read
        {
            get
            {
                return Record.Read;
            }
            set
            {
                Record.Read = value;
            }
        }

        public IAttachmentList Attachments
        {
            get
            {
                return null;
            }
        }

        #endregion

        #region IMsgItem2 Members

        public string Subject
        {
            get
            {
                return string.Empty;
            }
            // A backup's messages are read only.
            set { throw new NotSupportedException(); }
        }

        #endregion

        #region ISmsItem Members

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            // No record is written. The DummyAsyncTask is built with false, whereas ClearAll in
            // the contact manager passes true.
            return new DummyAsyncTask(false, completed, userState);
        }
        #endregion
    }
    #endregion

    #region SmsThread
    /// <summary>
    /// A conversation thread backed by a MsgThreadRecord. It owns the SmsItemList of its messages.
    /// </summary>
    class SmsThread : DataItem<MsgThreadRecord>, ISmsThread, IMobileItemSync
    {
        #region Fields
        private SMSManager owner;
        private SmsItemList sms;
        /// <summary>
        /// Only the eight-argument constructor sets this. Every other constructor leaves it false.
        /// </summary>
        private bool isAllThread;
        #endregion

        #region Constructors
        /// <summary>
        /// The record is adopted as given, and a new empty message list is created.
        /// </summary>
        internal SmsThread(SMSManager owner, MsgThreadRecord msgThread)
        {
            this.owner = owner;
            this.Record = msgThread;
            this.sms = new SmsItemList(this);
        }

        internal SmsThread(SMSManager owner, int id, string[] numbers, DateTime lastTime)
        {
            this.owner = owner;

            this.sms = new SmsItemList(this);
            Record.Id = id;
            Record.Numbers = numbers;
            // The last-message time passed in is local and is stored in UTC.
            Record.Time = Util.LocalToUtc(lastTime);
        }

        /// <summary>
        /// Delegates to the full constructor with isAllThread set to false.
        /// </summary>
        internal SmsThread(
            SMSManager owner,
            int id,
            string number,
            int contactId,
            string name,
            string content,
            DateTime time)
            : this(owner, id, number, contactId, name, content, time, false)
        {

        }

        internal SmsThread(
            SMSManager owner,
            int id,
            string number,
            int contactId,
            string name,
            string content,
            DateTime time,
            bool isAllThread)
        {
            this.owner = owner;
            this.isAllThread = isAllThread;
            this.sms = new SmsItemList(this);

            Record.Id = id;
            Record.Snippet = content;
            Record.Time = Util.LocalToUtc(time);


            // The display name worked out here is written to the record. The
            // contact lookup is reached only when no name is given and a number is present.
            string displayName = name;
            // Example: with a null or empty name and a number, FindByNumber is called on the
            // device's contacts. If a contact is found, its FullName becomes the display name.
            // Otherwise the name stays as passed. If a name is given, it is used without any
            // lookup.
            if (string.IsNullOrEmpty(displayName) && !string.IsNullOrEmpty(number))
            {
                IContact contact = owner.Device.ContactManager.Contacts.FindByNumber(number);
                if (contact != null)
                {
                    contactId = contact.Id;
                    displayName = contact.FullName;
                }
            }
            Record.DisplayName = displayName;
            // A thread built this way always holds exactly one number.
            Record.Numbers = new string[] { number };
        }
        #endregion

        #region Overrides

        public override void AcceptChanges()
        {
            // The thread accepts its own changes first, then its message list does, so a saved
            // thread and its messages leave the modified state together.
            base.AcceptChanges();
            Items.AcceptChanges();
        }

        #endregion

        #region IMsgThread Members

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            // Returns a DummyAsyncTask built with false and does not fill the message list.
            return new DummyAsyncTask(false, completed, userState);
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            return new DummyAsyncTask(false, completed, userState);
        }

        public ISmsItem SendSms(string toNumber, string content, SmsType smsType, SyncCompletedHandler completed, out IAsyncTask task)
        {
            task = null;
            return null;
        }
        #endregion

        #region IMsgThread Members


        internal SMSManager Owner
        {
            get
            {
                return owner;
            }
        }

        public int Id
        {
            get
            {
                return Record.Id;
            }
            internal set
            {
                Record.Id = value;
            }
        }

        /// <summary>
        /// This count and UnReadCount are stored record values. Adding or removing messages in
        /// Items does not update them.
        /// </summary>
        public int MessageCount
        {
            get
            {
                return Record.MessageCount;
            }
            set
            {
                Record.MessageCount = value;
            }
        }

        public int UnReadCount
        {
            get
            {
                return Record.UnReadCount;
            }
            set
            {
                Record.UnReadCount = value;
            }
        }

        public string Snippet
        {
            get
            {
                return Record.Snippet;
            }
            set
            {
                Record.Snippet = value;
            }
        }

        public DateTime Time
        {
            get
            {
                return Util.UtcToLocal(Record.Time);
            }
            set
            {
                Record.Time = Util.LocalToUtc(value);
            }
        }

        public bool AllRead
        {
            get
            {
                return Record.AllRead;
            }
            set
            {
                Record.AllRead = value;
            }
        }

        public string[] Numbers
        {
            get
            {
                return Record.Numbers;
            }
        }

        public string DisplayName
        {
            get
            {
                return Record.DisplayName;
            }
        }

        /// <summary>
        /// Returns the same list instance as the ISmsThread.Items member.
        /// </summary>
        public SmsItemList Items
        {
            get
            {
                return sms;
            }
        }

        ISmsItemList ISmsThread.Items
        {
            get { return sms; }
        }

        public bool IsAllThread
        {
            get
            {
                return isAllThread;
            }
        }

        #endregion

        #region ISmsThread Members

        public SmsContactName[] Names
        {
            get { return null; }
        }

        #endregion

    }
    #endregion
}
