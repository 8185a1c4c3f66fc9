/*
 * Holds SMS threads and their messages for a WP80 device. Loading (XQ) rebuilds the thread list
 * from the NQL.I records, creates a WinPhoneSmsItem in each thread's HBB for every record item,
 * and calls AU on each new thread and item. Threads and messages created through the collections
 * get ids from a counter kept in each list. A message list calls its thread's BAB when it changes
 * while that thread is Loaded. Messages keep all their data in a MsgItemRecord; the time is stored
 * in UTC and shown in local time.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device.WinPhone.Serialization;

namespace ZALRELIN.Device.WinPhoneBackup
{
    /// <summary>
    /// Represents a collection of notethreads in wp80 device.
    /// </summary>
    internal class WinPhoneSmsThreadList : OUB<WinPhoneSmsThread, IMessageThread>, IMessageThreadCollection, System.Collections.ICollection, System.Collections.IEnumerable, ILoadable, IEditable, ISyncVersioned, ICommittable, HWH
    {
        private WinPhoneSMSManager device;
        private int sourceObjectId;

        internal WinPhoneSmsThreadList(WinPhoneSMSManager device)
        {
            this.device = device;
        }

        protected override bool XQ(ITK command, object state)
        {
            // The list is cleared first, so loading again replaces the threads instead of adding
            // to them.
            base.ListClear();

            // A null record array leaves the list empty, yet the load still reports success.
            MsgThreadRecord[] noteThreadList = NQL.I;
            if (noteThreadList != null)
            {
                foreach (MsgThreadRecord thread in noteThreadList)
                {
                    WinPhoneSmsThread msgThread = new WinPhoneSmsThread(device, thread);
                    base.ListAdd(msgThread);

                    //generate a trigger for the recovery.
                    msgThread.AU();

                    // The messages are attached through the thread's own item list, so each item's
                    // parent is the thread it was loaded under.
                    foreach (MsgItemRecord noteItem in thread.Items)
                    {
                        WinPhoneSmsItem noteRecord = new WinPhoneSmsItem(msgThread, noteItem);
                        msgThread.HBB.ListAdd(noteRecord);

                        //generate a trigger for the recovery.
                        noteRecord.AU();
                    }
                }
            }

            return true;
        }

        IMessageThread IMessageThreadCollection.OD(int id)
        {
            return OD(id);
        }

        public WinPhoneSmsThread OD(int id)
        {
            foreach (WinPhoneSmsThread noteThread in this)
            {
                // A linear scan that returns the first thread with this id, or null.
                if (noteThread.TB == id)
                {
                    return noteThread;
                }
            }

            return null;
        }

        IMessageThread IMessageThreadCollection.OD(string[] data)
        {
            return OD(data);
        }

        public WinPhoneSmsThread OD(string[] data)
        {
            foreach (WinPhoneSmsThread noteThread in this)
            {
                // A thread matches when CVK.I accepts its BQ against the given data; the first
                // match wins.
                if (CVK.I(noteThread.BQ, data))
                {
                    return noteThread;
                }
            }

            return null;
        }

        IMessageThread IMessageThreadCollection.I(int type, string[] data, System.DateTime time)
        {
            WinPhoneSmsThread thread = new WinPhoneSmsThread(this.device, type, data, time);
            // Raises the counter and then assigns the new value to TB, so the first thread created
            // gets id 1.
            thread.TB = this.sourceObjectId = this.sourceObjectId + 1;
            this.Add(thread);

            return thread;
        }

        IMessageThread IMessageThreadCollection.I(int type)
        {
            // Delegates to the full overload with empty strings, a count of 0 and the current
            // local time.
            return this.I(type, string.Empty, 0, string.Empty, string.Empty, System.DateTime.Now);
        }

        public WinPhoneSmsThread I(int type, string name, int count, string number, string content, System.DateTime time)
        {
            WinPhoneSmsThread thread = new WinPhoneSmsThread(this.device, type, name, count, number, content, time);

            thread.TB = this.sourceObjectId = this.sourceObjectId + 1;
            this.Add(thread);

            return thread;
        }

        public DHK BB
        {
            get { return DHK.Async; }
        }

        /// <summary>
        /// These explicit members delegate to the base collection.
        /// </summary>
        void IMessageThreadCollection.Clear()
        {
            base.Clear();
        }

        bool IMessageThreadCollection.RN(IMessageThread item)
        {
            return base.Remove(item);
        }

        void IMessageThreadCollection.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IMessageThread IMessageThreadCollection.get_SN(int index)
        {
            return base[index];
        }
    }

    internal class WinPhoneSmsItemList : PUB<WinPhoneSmsItem, IThreadMessage>, IThreadMessageCollection, System.Collections.ICollection, System.Collections.IEnumerable, ILoadable, IEditable, ISyncVersioned, ICommittable, HWH
    {
        private WinPhoneSmsThread thread;

        /// <summary>
        /// Counts separately for each thread's message list, so message ids start at 1 within every
        /// thread.
        /// </summary>
        private int sourceObjectId;

        internal WinPhoneSmsItemList(WinPhoneSmsThread thread)
        {
            this.thread = thread;
        }

        /// <exclude />
        protected override void OL(NWH e)
        {
            // The base handler runs first; then Added, Removed and WholeChanged reach the thread's
            // BAB, but only while the thread's FAB is Loaded.
            base.OL(e);

            JWH type = e.I;

            switch (type)
            {
                case JWH.Added:
                case JWH.Removed:
                case JWH.WholeChanged:
                    {
                        if (this.thread.FAB == IWH.Loaded)
                        {
                            this.thread.BAB();
                        }
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        #region Commands.

        /// <summary>
        /// Loading and the IR step both succeed without doing any work, because messages are filled
        /// in by the thread list's XQ.
        /// </summary>
        protected override bool XQ(ITK command, object state)
        {
            return true;
        }

        protected override bool IR(ITK command, object state)
        {
            return true;
        }

        #endregion Commands.

        IThreadMessage IThreadMessageCollection.OD(int id)
        {
            return OD(id);
        }

        public WinPhoneSmsItem OD(int id)
        {
            foreach (WinPhoneSmsItem note in this)
            {
                if (note.TB == id)
                {
                    return note;
                }
            }

            return null;
        }

        /// <exclude />
        public WinPhoneSmsItem I()
        {
            // The constructor copies the thread's TB into ThreadId, and this line then gives the
            // message the next id in this list.
            WinPhoneSmsItem note = new WinPhoneSmsItem(this.thread);
            note.TB = this.sourceObjectId = this.sourceObjectId + 1;
            this.Add(note);

            return note;
        }

        /// <exclude />
        public WinPhoneSmsItem I(GEI type, string number, string content)
        {
            WinPhoneSmsItem note = this.I();

            note.NP = type;
            note.JP = number;
            note.MP = content;
            note.OP = WinPhoneUtil.LocalToUtc(System.DateTime.Now);
            // New messages made this way start with the Successed send state.
            note.PP = KEI.Successed;

            return note;
        }

        IThreadMessage IThreadMessageCollection.I(GEI type, string number, string content)
        {
            return this.I(type, number, content);
        }

        /// <summary>
        /// Returns total number of unread note.
        /// </summary>
        /// 
        public int NHB
        {
            get
            {
                int count = 0;

                // Every item is treated as a DEI, and only items whose UP (read flag) is false are
                // counted.
                foreach (DEI note in this)
                {
                    if (note.UP == false)
                    {
                        count++;
                    }
                }

                return count;
            }
        }

        void IThreadMessageCollection.Clear()
        {
            base.Clear();
        }

        bool IThreadMessageCollection.RN(IThreadMessage item)
        {
            return base.Remove(item);
        }

        void IThreadMessageCollection.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IThreadMessage IThreadMessageCollection.get_SN(int index)
        {
            return base[index];
        }
    }

    /// <summary>
    /// MediaRecord file definition of note for WP80.
    /// </summary>
    /// 
    internal class WinPhoneSmsItem : GTB<ZALRELIN.Device.WinPhone.Serialization.MsgItemRecord>, IThreadMessage, DEI, IDeviceItem, IIntIdentifiable, ISyncItem
    {
        private WinPhoneSmsThread thread;

        internal WinPhoneSmsItem(WinPhoneSmsThread thread)
        {
            this.thread = thread;
            // The thread id is copied once, at construction, so a later change to the thread's TB
            // does not update it.
            BT.ThreadId = thread.TB;
        }

        internal WinPhoneSmsItem(WinPhoneSmsThread thread, string number, string content, GEI type)
        {
            this.thread = thread;
            BT.Number = number;
            BT.Content = content;
            BT.SmsType = type;
            BT.ThreadId = thread.TB;
        }

        internal WinPhoneSmsItem(WinPhoneSmsThread thread, ZALRELIN.Device.WinPhone.Serialization.MsgItemRecord record)
        {
            this.thread = thread;
            // The loaded record is adopted as it is, keeping its own id and ThreadId.
            BT = record;
        }

        public IDeviceTask AB(SyncItemCompletedHandler completed, object state)
        {
            // No recovery is done; a TTK built with false is returned straight away.
            return new TTK(false, completed, state);
        }

        /// <summary>
        /// Gets/Sets   Identification of the note record in the phone NoteRecord Queue.
        /// </summary>
        /// 
        public int TB
        {
            get { return BT.Id; }
            internal set { BT.Id = value; }
        }

        /// <summary>
        /// Gets/Sets    Telephone number of the send contact.
        /// </summary>
        /// 
        public string JP
        {
            get { return BT.Number; }
            set
            {
                BT.Number = value;
            }
        }

        /// <summary>
        /// Gets/Sets    Message content of the note record.
        /// </summary>
        /// 
        public string MP
        {
            get { return BT.Content; }
            set
            {
                BT.Content = value;
            }
        }

        /// <summary>
        /// Gets/Sets    Type of the note record, received or sent.
        /// </summary>
        /// 
        public GEI NP
        {
            get { return BT.SmsType; }
            set
            {
                BT.SmsType = value;
            }
        }

        /// <summary>
        /// Gets/Sets    Generated time of the note record.
        /// </summary>
        /// 
        public DateTime OP
        {
            // The time is stored in UTC and converted to local time on read; the setter converts
            // back to UTC.
            get { return WinPhoneUtil.UtcToLocal(BT.Time); }
            set
            {
                BT.Time = WinPhoneUtil.LocalToUtc(value);
            }
        }

        /// <summary>
        /// Gets/Sets     Sending status of the note record.
        /// </summary>
        /// 
        public KEI PP
        {
            get { return BT.SendState; }
            set
            {
                BT.SendState = value;
            }
        }

        /// <exclude />
        public string RP
        {
            get { return BT.ContactId; }
            set
            {
                BT.ContactId = value;
            }
        }

        /// <exclude />
        public int SP
        {
            get
            {
                // The parent thread's current TB, or 0 with no thread; unlike the stored ThreadId,
                // this follows the thread.
                if (this.thread != null)
                {
                    return this.thread.TB;
                }

                return 0;
            }
        }

        /// <summary>
        /// Gets/Sets  Status of the note record, protected by phone-device from getting erased.
        /// </summary>
        public bool TP
        {
            get { return BT.Locked; }
            set
            {
                BT.Locked = value;
            }
        }

        /// <summary>
        /// Gets/Sets    Status of the note record, read or not.
        /// </summary>
        /// 
        public bool UP
        {
            get { return BT.Read; }
            set
            {
                BT.Read = value;
            }
        }

        /// <exclude />
        public IEI FBB
        {
            get { return null; }
        }

        public string LP
        {
            get
            {
                return string.Empty;
            }
        }
    }
}
