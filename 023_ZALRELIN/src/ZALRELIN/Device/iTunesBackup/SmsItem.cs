/*
 * One iOS message in a thread, backed by an IOSSmsRecord, with its own AttachmentList. A newly
 * created message gets a random int id and an upper-case Guid string. A message from a loaded
 * record instead raises the manager's maxMsgId, so ids handed out later stay above it. When the
 * item reaches the Deleted state its attachment list is emptied. ThreadId falls back to the owning
 * thread's id when the record has no chat id.
 */
using System;
using System.Data.SQLite;
using System.Threading;

using ZALRELIN.Device.DeviceManage;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iTunesBackup
{
    class SmsItem : DataItem<ZALRELIN.Device.Base.IOSSmsRecord>,
        ISmsItem
    {
        #region Identity
        private SmsThread thread;
        AttachmentList attachments;
       
        /// <summary>
        /// Set by SmsItemList.Add from a per-list counter. TimeComparer uses it to break ties
        /// between messages with equal times.
        /// </summary>
        internal int autoid; //order number
      
        #endregion

        #region Constructor
        /// <summary>
        /// Random is seeded from a fresh Guid's hash, so Next gives an arbitrary value from 0 to
        /// Int32.MaxValue - 1. SmsItemList.Add overwrites that id with the next maxMsgId. A guid is
        /// generated only if the record has none.
        /// </summary>
        internal SmsItem(SmsThread thread)
        {
            this.attachments = new AttachmentList(this);
            this.thread = thread;
            Record.id = (new Random(global::System.Guid.NewGuid().GetHashCode())).Next();

            if (string.IsNullOrEmpty(Record.guid))
            {
                Record.guid = global::System.Guid.NewGuid().ToString().ToUpper();
            }
        }
       
        /// <summary>
        /// thread must not be null, because its Owner is read to raise maxMsgId.
        /// </summary>
        internal SmsItem(SmsThread thread, global::ZALRELIN.Device.Base.IOSSmsRecord record)
            : base(record)
        {
            this.thread = thread;
            if (record.id > thread.Owner.maxMsgId)
                thread.Owner.maxMsgId = record.id;

            this.attachments = new AttachmentList(this);
        }

        /// <summary>
        /// Runs this(thread) first, for the id, guid and attachments, then fills the fields and
        /// stamps the local current time.
        /// </summary>
        internal SmsItem(SmsThread thread,
            string toNumber, string content, SmsType smsType) : this(thread)
        {
            Record.number = toNumber;
            Record.text = content;
            Record.smstype = smsType;
            Record.time = DateTime.Now;
        }

        /// <summary>
        /// The base handler runs first, and the attachments are then cleared on any change that
        /// leaves the item Deleted.
        /// </summary>
        protected override void OnItemChanged(DataItemAction action)
        {
            base.OnItemChanged(action);
            if (this.ItemState == DataItemState.Deleted)
            {
                attachments.Clear();
            }
        }
        #endregion

        #region Save
        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            return null;
        }
        #endregion

        //====================
        #region Member of ISmsItem

        public SmsThread Thread
        {
            get { return thread; }
        }

        public int Id
        {
            get { return Record.id; }
            set { Record.id = value; }
        }
        public string Guid
        {
            get { return Record.guid; }
        }
        public string Number
        {
            get { return Record.number; }
            set { Record.number = value; }
        }
        public string Subject
        {
            get { return Record.subject; }
            set { Record.subject = value; }
        }
        public string Body
        {
            get { return Record.text; }
            set { Record.text = value; }
        }
        public SmsType SmsType
        {
            get { return Record.smstype; }
            set { Record.smstype = value; }
        }
        public DateTime Time
        {
            get { return Record.time; }
            set { Record.time = value; }
        }
        public SmsSendState SendState
        {
            get { return Record.sendstate; }
            set { Record.sendstate = value; }
        }
        public int ContactId
        {
            get { return Record.contactid; }
            set { Record.contactid = value; }
        }
        /// <summary>
        /// Parsed with Int32.Parse, so null throws ArgumentNullException and non-numeric text
        /// throws FormatException.
        /// </summary>
        string IMsgItem.ContactId { set { Record.contactid = Int32.Parse(value); } }

        /// <summary>
        /// A negative chat_id counts as unset and yields the thread's id. For example, chat_id -1
        /// in thread 4 returns 4. With no thread, the negative value is returned as it is.
        /// </summary>
        public int ThreadId
        {
            get
            {
                int threadid = Record.chat_id;
                if (threadid < 0)
                {
                    if (thread != null)
                        return thread.Id;
                }
                return threadid;
            }
            set { Record.chat_id = value; }
        }

        public bool Locked
        {
            get { return Record.locked; }
            set { Record.locked = value; }
        }

        public bool Read
        {
            get { return Record.read; }
            set { Record.read = value; }
        }

        internal byte[] AttachmentInfo
        {
            get { return Record.attachmentInfo; }
        }

        IAttachmentList ISmsItem.Attachments
        {
            get { return attachments; }
        }
        #endregion

        internal AttachmentList Attachments
        {
            get { return attachments; }
        }
    }
}
