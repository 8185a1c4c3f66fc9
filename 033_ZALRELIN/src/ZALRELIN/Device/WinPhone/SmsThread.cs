/*
 * Represents one conversation as a view over a MsgThreadRecord and owns the SmsItemList of its
 * messages. It can be built from a stored record, from a list of numbers, or from a single number.
 * In the single-number case, a missing display name is looked up in the device's contacts through
 * the owning SMSManager. Times are held as UTC in the record and shown as local time. Accepting
 * changes on the thread also accepts them on every message, while its own Load and Save only
 * return dummy tasks.
 */
namespace ZALRELIN.Device.WinPhone
{
    using System;

    using ZALRELIN.Device.Backup;
    using ZALRELIN.Device.WinPhone.Serialization;

    internal class SmsThread :
        DataItem<MsgThreadRecord>, ISmsThread, IMobileItemSync
    {
        private SMSManager owner;
        private SmsItemList sms;
        /// <summary>
        /// Set only by the eight-argument constructor; the other constructors leave it false.
        /// </summary>
        private bool isAllThread;
        internal SmsThread(SMSManager owner, MsgThreadRecord msgThread)
        {
            this.owner = owner;
            this.Record = msgThread;
            // The message list gets a reference back to this thread so that changes to messages
            // can mark the thread modified.
            this.sms = new SmsItemList(this);
        }

        internal SmsThread(SMSManager owner, int id, string[] numbers, DateTime lastTime)
        {
            this.owner = owner;
            this.sms = new SmsItemList(this);
            this.Record.Id = id;
            this.Record.Numbers = numbers;
            this.Record.Time = lastTime.LocalToUtc();
        }

        /// <summary>
        /// Delegates with isAllThread set to false.
        /// </summary>
        internal SmsThread(
            SMSManager owner,
            int id,
            string number,
            int contactId,
            string name,
            string content,
            DateTime time)
            :
                this(owner, id, number, contactId, name, content, time, false)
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
            this.Record.Id = id;
            this.Record.Snippet = content;
            this.Record.Time = time.LocalToUtc();
            // With no name given, the contact found by number fills contactId and newName; the
            // resulting name is written to the record afterwards.
            string newName = name;
            // The lookup runs only when the name is null or empty and a number is given. For
            // example, name "" with number "123" takes the matching contact's FullName, and keeps
            // "" if no contact matches.
            if (string.IsNullOrEmpty(newName) && !string.IsNullOrEmpty(number))
            {
                var contact = owner.Device.ContactManager.Contacts.FindByNumber(number);
                if (contact != null)
                {
                    contactId = contact.Id;
                    newName = contact.FullName;
                }
            }

            // The record always gets a one-element array holding the given number.
            this.Record.Numbers = new string[] { number };
            // Written as resolved, so it may still be null or empty when no contact matched.
            this.Record.DisplayName = newName;
        }

        public override void AcceptChanges()
        {
            // The base is accepted first, then every message in the list, so the thread and its
            // messages are accepted together.
            base.AcceptChanges();
            this.Items.AcceptChanges();
        }

        #region IMobileSync members

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            // Returns a dummy task built with false; no records are read.
            return new DummyAsyncTask(false, completed, userState);
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            return new DummyAsyncTask(false, completed, userState);
        }

        #endregion

        #region IMobileSms members
        public ISmsItem SendSms(string toNumber, string content, SmsType smsType, SyncCompletedHandler completed, out IAsyncTask task)
        {
            task = null;
            return null;
        }
        #endregion

        /// <summary>
        /// Gives internal code the SMSManager, whose Device leads to the contact manager used in
        /// the constructor.
        /// </summary>
        internal SMSManager Owner
        {
            get
            {
                return this.owner;
            }
        }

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

        #region ISmsThread Members

        public int MessageCount
        {
            get
            {
                return this.Record.MessageCount;
            }
            set
            {
                this.Record.MessageCount = value;
            }
        }

        public int UnReadCount
        {
            get
            {
                return this.Record.UnReadCount;
            }
            set
            {
                this.Record.UnReadCount = value;
            }
        }

        public string Snippet
        {
            get
            {
                return this.Record.Snippet;
            }
            set
            {
                this.Record.Snippet = value;
            }
        }

        public DateTime Time
        {
            get
            {
                return this.Record.Time.UtcToLocal();
            }
            set
            {
                this.Record.Time = value.LocalToUtc();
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

        /// <summary>
        /// Returns the record's own array, so changes to its elements reach the record.
        /// </summary>
        public string[] Numbers
        {
            get
            {
                return this.Record.Numbers;
            }
        }

        public string DisplayName
        {
            get
            {
                return this.Record.DisplayName;
            }
        }

        public SmsItemList Items
        {
            get
            {
                return sms;
            }
        }

        ISmsItemList ISmsThread.Items
        {
            get
            {
                return this.sms;
            }
        }

        public bool IsAllThread
        {
            get
            {
                return this.isAllThread;
            }
        }
        public SmsContactName[] Names
        {
            get
            {
                // Always null; no per-contact names are provided.
                return null;
            }
        }
        #endregion
    }
}
