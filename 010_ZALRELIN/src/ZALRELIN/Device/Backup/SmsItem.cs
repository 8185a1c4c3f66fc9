/*
 * Represents one message inside an SMS thread, backed by a MsgItemRecord that every property reads
 * or writes directly. Each constructor first links the item to its thread, creates its attachment
 * list and writes the thread's Id into the current record. The record-taking constructor then
 * swaps in the loaded record and rebuilds Attachment objects from it. Time is kept in UTC in the
 * record and converted to local time on access. Save does no device work and only returns a
 * DummyAsyncTask.
 */
using System;
using System.Xml.Serialization;

namespace ZALRELIN.Device.Backup
{
    /// <summary>
    /// Sms item
    /// </summary>
    internal class SmsItem : DataItem<Serialization.MsgItemRecord>, ISmsItem
    {
        private SmsThread thread;
        private AttachmentList attachmentList;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="thread"></param>
        internal SmsItem(SmsThread thread)
        {
            this.thread = thread;
            this.attachmentList = new AttachmentList(this);
            // Reads thread.Id, so a thread is required here. The record-taking constructor
            // replaces this record afterwards, so on that path ThreadId comes from the loaded
            // record instead.
            this.Record.ThreadId = thread.Id;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="thread"></param>
        /// <param name="toNumber"></param>
        /// <param name="content"></param>
        /// <param name="smsType"></param>
        internal SmsItem(SmsThread thread, string toNumber, string content, SmsType smsType)
            : this(thread)
        {
            // Chains to the thread constructor first, so these three fields are set on the record
            // that already carries the ThreadId.
            this.Record.Number = toNumber;
            this.Record.Content = content;
            this.Record.SmsType = smsType;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="thread"></param>
        /// <param name="record"></param>
        internal SmsItem(SmsThread thread, Serialization.MsgItemRecord record)
            : this(thread)
        {
            this.Record = record;
            // Keeps the UTC time read from the file in the record; the Time property converts it.
            this.Record.Time = record.Time;
            // A record with no Attachments array gives an empty attachment list rather than an
            // error.
            if (record.Attachments != null)
            {
                foreach (Serialization.MsgAttachmentRecord attRecord in record.Attachments)
                {
                    Attachment attachment = new Attachment(this, attRecord);
                    // Attachments are added with ListAdd and then accepted.
                    // SmsThreadList.LoadContent uses the same add-then-AcceptChanges order for
                    // threads and items.
                    this.attachmentList.ListAdd(attachment);
                    attachment.AcceptChanges();
                }
            }
        }

        /// <summary>
        /// Assign
        /// </summary>
        /// <param name="source"></param>
        public void Assign(object source)
        {
            // Copies only from ISmsItem sources; any other object, including null, leaves the item
            // unchanged. Id, ContactId, Locked and the attachments are not copied.
            ISmsItem source2 = source as ISmsItem;
            if (source2 != null)
            {
                this.Number = source2.Number;
                this.Body = source2.Body;
                // Passes through both Time properties, so the source's local time is converted
                // back with LocalToUtc before it lands in this record.
                this.Time = source2.Time;
                this.Subject = source2.Subject;
                this.SmsType = source2.SmsType;
                this.SendState = source2.SendState;
                this.Read = source2.Read;
            }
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
        /// Id
        /// </summary>
        public int Id
        {
            get { return this.Record.Id; }
            internal set { this.Record.Id = value; }
        }

        /// <summary>
        /// Thread
        /// </summary>
        public SmsThread Thread
        {
            get { return this.thread; }
        }

        /// <summary>
        /// Number
        /// </summary>
        public string Number
        {
            get { return this.Record.Number; }
            set { this.Record.Number = value; }
        }

        /// <summary>
        /// Body
        /// </summary>
        public string Body
        {
            get { return this.Record.Content; }
            set { this.Record.Content = value; }
        }

        /// <summary>
        /// Sms type
        /// </summary>
        public SmsType SmsType
        {
            get { return this.Record.SmsType; }
            set { this.Record.SmsType = value; }
        }

        /// <summary>
        /// Time
        /// </summary>
        public DateTime Time
        {
            // Both accessors go through Util, so the record always holds the value LocalToUtc
            // produced and callers always see local time.
            get { return Util.UtcToLocal(this.Record.Time); }
            set { this.Record.Time = Util.LocalToUtc(value); }
        }

        /// <summary>
        /// Send state
        /// </summary>
        public SmsSendState SendState
        {
            get { return this.Record.SendState; }
            set { this.Record.SendState = value; }
        }

        public string ContactId
        {
            get { return this.Record.ContactId; }
            set { this.Record.ContactId = value; }
        }

        /// <summary>
        /// Thread id
        /// </summary>
        public int ThreadId
        {
            // Read from the linked thread rather than from the record, and 0 when no thread is
            // set.
            get { return null == this.thread ? 0 : this.thread.Id; }
        }

        /// <summary>
        /// Locked
        /// </summary>
        public bool Locked
        {
            get { return this.Record.Locked; }
            set { this.Record.Locked = value; }
        }

        /// <summary>
        /// Read state
        /// </summary>
        public bool Read
        {
            get { return this.Record.Read; }
            set { this.Record.Read = value; }
        }

        /// <summary>
        /// Attachments
        /// </summary>
        IAttachmentList ISmsItem.Attachments
        {
            // Both Attachments properties return the same AttachmentList instance.
            get { return this.attachmentList; }
        }

        /// <summary>
        /// Attachments
        /// </summary>
        public AttachmentList Attachments
        {
            get { return this.attachmentList; }
        }

        /// <summary>
        /// Subject
        /// </summary>
        public string Subject
        {
            get { return this.Record.Subject; }
            set { this.Record.Subject = value; }
        }
    }
}
