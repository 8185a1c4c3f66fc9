/*
 * Wraps one text message as a view over a MsgItemRecord, tied to the SmsThread that owns it. Every
 * property except ThreadId reads and writes the record directly, so the record holds all of the
 * message's data. ThreadId is taken from the owning thread instead. Times are kept in the record
 * as UTC and converted to and from local time on each get and set. The message has no attachments
 * or subject, and its own Save does no device work.
 */
namespace ZALRELIN.Device.WinPhone
{
    using System;

    using ZALRELIN.Device.Backup;
    using ZALRELIN.Device.WinPhone.Serialization;

    internal class SmsItem :
        DataItem<MsgItemRecord>, ISmsItem, IMobileItemSync
    {
        private SmsThread thread;

        internal SmsItem(SmsThread thread)
        {
            this.thread = thread;
            // The record gets a copy of the thread's id taken now. ThreadId follows the thread
            // itself, so the two can differ if the thread's Id changes later.
            this.Record.ThreadId = thread.Id;
        }

        internal SmsItem(SmsThread thread, string toNumber, string content, SmsType smsType)
        {
            this.thread = thread;
            this.Record.Number = toNumber;
            this.Record.Content = content;
            this.Record.SmsType = smsType;
            this.Record.ThreadId = thread.Id;
        }

        /// <summary>
        /// The given record replaces the default one as it is, so its ThreadId is kept even if it
        /// differs from the thread's Id.
        /// </summary>
        internal SmsItem(SmsThread thread, MsgItemRecord record)
        {
            this.thread = thread;
            this.Record = record;
        }

        #region IMobileSync members

        /// <summary>
        /// Returns a DummyAsyncTask built with false, the caller's handler and the caller's state;
        /// this method itself writes nothing.
        /// </summary>
        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            return new DummyAsyncTask(false, completed, userState);
        }

        #endregion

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

        #region ISmsItem Members

        public string Number
        {
            get
            {
                return this.Record.Number;
            }
            set
            {
                this.Record.Number = value;
            }
        }

        public string Body
        {
            get
            {
                return this.Record.Content;
            }
            set
            {
                this.Record.Content = value;
            }
        }

        public SmsType SmsType
        {
            get
            {
                return this.Record.SmsType;
            }
            set
            {
                this.Record.SmsType = value;
            }
        }

        public DateTime Time
        {
            // The record holds UTC. A read converts to the local zone and a write converts back,
            // so callers always work in local time.
            get
            {
                return this.Record.Time.UtcToLocal();
            }
            set
            {
                this.Record.Time = value.LocalToUtc();
            }
        }

        public SmsSendState SendState
        {
            get
            {
                return this.Record.SendState;
            }
            set
            {
                this.Record.SendState = value;
            }
        }

        public string ContactId
        {
            get
            {
                return this.Record.ContactId;
            }
            set
            {
                this.Record.ContactId = value;
            }
        }

        public int ThreadId
        {
            // Reads the owning thread rather than Record.ThreadId; a null thread yields 0.
            get
            {
                if (this.thread != null)
                {
                    return this.thread.Id;
                }

                return 0;
            }
        }

        public bool Locked
        {
            get
            {
                return this.Record.Locked;
            }
            set
            {
                this.Record.Locked = value;
            }
        }

        public bool Read
        {
            get
            {
                return this.Record.Read;
            }
            set
            {
                this.Record.Read = value;
            }
        }

        #endregion

        #region IMsgItem Members

        public IAttachmentList Attachments
        {
            get
            {
                // Returns null rather than an empty list, so callers must check before
                // enumerating.
                return null;
            }
        }

        public string Subject
        {
            get
            {
                return string.Empty;
            }
            // A subject given is dropped, as the message has no place for it.
            set
            {
            }
        }
        #endregion
    }
}
