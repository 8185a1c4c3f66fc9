using System;

namespace ZALRELIN.Device.Backup
{
    /// <summary>
    /// Sms thread
    /// </summary>
    internal class SmsThread : DataItem<Serialization.MsgThreadRecord>, ISmsThread
    {
        /// <summary>
        /// Gives access to the device, including the contact manager used to look up names.
        /// </summary>
        private SMSManager owner;
        private SmsItemList items;
        private bool isAllThread;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="msgThread"></param>
        internal SmsThread(SMSManager owner, Serialization.MsgThreadRecord msgThread)
        {
            this.owner = owner;
            this.items = new SmsItemList(this);
            // Takes the loaded record as it is; the file time is not converted here.
            this.Record = msgThread;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="id"></param>
        /// <param name="numbers"></param>
        /// <param name="lastTime"></param>
        internal SmsThread(SMSManager owner, int id, string[] numbers, DateTime lastTime)
        {
            this.owner = owner;
            this.items = new SmsItemList(this);
            this.Record.Id = id;
            this.Record.Numbers = numbers;
            // The record stores UTC; the getter converts back to local time.
            this.Record.Time = Util.LocalToUtc(lastTime);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="id"></param>
        /// <param name="number"></param>
        /// <param name="contactId"></param>
        /// <param name="name"></param>
        /// <param name="content"></param>
        /// <param name="time"></param>
        internal SmsThread(SMSManager owner, int id, string number, int contactId, string name, string content, DateTime time)
            : this(owner, id, number, contactId, name, content, time, false)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="id"></param>
        /// <param name="number"></param>
        /// <param name="contactId"></param>
        /// <param name="name"></param>
        /// <param name="content"></param>
        /// <param name="time"></param>
        /// <param name="isAllThread"></param>
        internal SmsThread(SMSManager owner, int id, string number, int contactId, string name, string content,
            DateTime time, bool isAllThread)
        {
            this.owner = owner;
            this.isAllThread = isAllThread;
            this.items = new SmsItemList(this);
            this.Record.Id = id;
            this.Record.Snippet = content;
            this.Record.Time = Util.LocalToUtc(time);
            // When no name is passed in, the contact found by number supplies the name and id.
            string displayName = name;
            if (string.IsNullOrEmpty(displayName) && !string.IsNullOrEmpty(number))
            {
                IContact linkedContact = owner.Device.ContactManager.Contacts.FindByNumber(number);
                if (null != linkedContact)
                {
                    contactId = linkedContact.Id;
                    displayName = linkedContact.FullName;
                }
            }
          
            // A single-number thread; any earlier Numbers value is replaced.
            this.Record.Numbers = new string[]{number};
            this.Record.DisplayName = displayName;
        }
     
        /// <summary>
        /// Accept changes
        /// </summary>
        public override void AcceptChanges()
        {
            base.AcceptChanges();
            // Also accepts the messages, so a thread and its items turn unchanged together.
            this.Items.AcceptChanges();
        }

        /// <summary>
        /// Assign
        /// </summary>
        /// <param name="source"></param>
        public void Assign(object source)
        {
            // Copies the summary fields only; the id and messages are kept, and a source that is
            // not an ISmsThread is ignored.
            ISmsThread temp = source as ISmsThread;
            if (temp != null)
            {
                this.Numbers = temp.Numbers;
                this.DisplayName = temp.DisplayName;
                this.Snippet = temp.Snippet;
                this.AllRead = temp.AllRead;
                this.MessageCount = temp.MessageCount;
                this.UnReadCount = temp.UnReadCount;
                this.Time = temp.Time;
            }
        }

        /// <summary>
        /// Load
        /// </summary>
        /// <param name="completed"></param>
        /// <param name="userState"></param>
        /// <returns></returns>
        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            // Messages arrive with the thread list load; this task reports failure.
            return new DummyAsyncTask(false, completed, userState);
        }

        /// <summary>
        /// Save
        /// </summary>
        /// <param name="completed"></param>
        /// <param name="userState"></param>
        /// <returns></returns>
        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            return new DummyAsyncTask(false, completed, userState);
        }

        /// <summary>
        /// Send sms
        /// </summary>
        /// <param name="toNumber"></param>
        /// <param name="content"></param>
        /// <param name="smsType"></param>
        /// <param name="completed"></param>
        /// <param name="task"></param>
        /// <returns></returns>
        public ISmsItem SendSms(string toNumber, string content, SmsType smsType, SyncCompletedHandler completed, out IAsyncTask task)
        {
            // Sending is not supported; both the task and the result are null.
            task = null;
            return null;
        }

        /// <summary>
        /// Owner
        /// </summary>
        internal SMSManager Owner
        {
            get { return this.owner; }
        }

        /// <summary>
        /// Id
        /// </summary>
        public int Id
        {
            get { return this.Record.Id; }
            internal set { this.Record.Id = value; }
        }

        /// <summary>
        /// Message count
        /// </summary>
        public int MessageCount
        {
            // The stored value; it is set to Items.Count only when the list is saved.
            get { return this.Record.MessageCount; }
            set { this.Record.MessageCount = value; }
        }

        /// <summary>
        /// Unread count
        /// </summary>
        public int UnReadCount
        {
            get { return this.Record.UnReadCount; }
            set { this.Record.UnReadCount = value; }
        }

        /// <summary>
        /// Snippet
        /// </summary>
        public string Snippet
        {
            get { return this.Record.Snippet; }
            set { this.Record.Snippet = value; }
        }

        /// <summary>
        /// Time
        /// </summary>
        public DateTime Time
        {
            get { return Util.UtcToLocal(this.Record.Time); }
            set { this.Record.Time = Util.LocalToUtc(value); }
        }

        /// <summary>
        /// All read
        /// </summary>
        public bool AllRead
        {
            get { return this.Record.AllRead; }
            set { this.Record.AllRead = value; }
        }

        /// <summary>
        /// Numbers
        /// </summary>
        public string[] Numbers
        {
            get { return this.Record.Numbers; }
            set { this.Record.Numbers = value; }
        }

        /// <summary>
        /// Display name
        /// </summary>
        public string DisplayName
        {
            get { return this.Record.DisplayName; }
            set { this.Record.DisplayName = value; }
        }

        /// <summary>
        /// Items
        /// </summary>
        public SmsItemList Items
        {
            get { return this.items; }
        }

        /// <summary>
        /// Items
        /// </summary>
        ISmsItemList ISmsThread.Items
        {
            get { return this.items; }
        }

        /// <summary>
        /// Is all thread
        /// </summary>
        public bool IsAllThread
        {
            get { return this.isAllThread; }
        }

        /// <summary>
        /// Names of thread member
        /// </summary>
        public SmsContactName[] Names
        {
            // Member names are not provided; this is always null.
            get { return null; }
        }
    }
}
