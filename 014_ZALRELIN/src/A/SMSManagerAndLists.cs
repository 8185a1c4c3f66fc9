/*
 * Holds a device's SMS data: SMSManager owns an SmsThreadList, and each thread in it carries a
 * list of SmsItem messages. Loading through SmsThreadList.XQ clears the list and rebuilds it from
 * the MsgThreadRecord array read through the device connection, wrapping each thread record and
 * each of its message records. New threads and messages take ids from per-list counters that
 * continue past the loaded ids. Changes to a message list are passed on to its thread under the
 * same conditions PhotoFolder uses, and the manager raises message notifications through an event
 * that is updated without locks.
 */
using System;
using System.Collections.Generic;

using ZALRELIN.Device;
using ZALRELIN.Device.BlackBerry.Serialization;

namespace A
{
    /// <summary>
    /// Handles SMS for a BlackBerryDevice. The thread list is built once in the constructor and
    /// reused for every load and clear.
    /// </summary>
    internal class SMSManager : WDI, IDeviceModule
    {
        private BlackBerryDevice connection;

        private const CEI kind = CEI.Wk;

        private SmsThreadList threads;

        private XDI notificationHandler;

        public BlackBerryDevice PS
        {
            get
            {
                return this.connection;
            }
        }

        /// <summary>
        /// Returns the total message count across all threads by summing each thread's HBB.Count,
        /// walking every thread on each read.
        /// </summary>
        public int PO
        {
            get
            {
                int count = 0;
                System.Collections.Generic.IEnumerator<IMessageThread> enumerator = ((System.Collections.Generic.IEnumerable<IMessageThread>)this.threads).GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        SmsThread thread = UNC.I(enumerator.Current);
                        count += thread.HBB.Count;
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        enumerator.Dispose();
                    }
                }
                return count;
            }
        }

        IMessageThreadCollection WDI.DBB
        {
            get
            {
                return this.threads;
            }
        }

        public SmsThreadList DBB
        {
            get
            {
                return this.threads;
            }
        }

        /// <summary>
        /// Offers no flat message collection; messages are reached only through the threads.
        /// </summary>
        IThreadMessageCollection WDI.EBB
        {
            get
            {
                return null;
            }
        }

        public CEI IC
        {
            get
            {
                return CEI.Wk;
            }
        }

        /// <summary>
        /// Subscribes without a lock: it combines the new handler with the value read, then calls
        /// CompareExchange. If another thread changed the field in the meantime, the returned value
        /// differs and the loop retries with it; remove works the same way with Delegate.Remove.
        /// </summary>
        public event XDI TO
        {
            add
            {
                XDI current = this.notificationHandler;
                XDI previous;
                do
                {
                    previous = current;
                    current = System.Threading.Interlocked.CompareExchange<XDI>(ref this.notificationHandler, TNC.I(System.Delegate.Combine(previous, value)), current);
                }
                while (current != previous);
            }
            remove
            {
                XDI current = this.notificationHandler;
                XDI previous;
                do
                {
                    previous = current;
                    current = System.Threading.Interlocked.CompareExchange<XDI>(ref this.notificationHandler, TNC.I(System.Delegate.Remove(previous, value)), current);
                }
                while (current != previous);
            }
        }

        public SMSManager(BlackBerryDevice connection)
        {
            this.connection = connection;
            this.threads = new SmsThreadList(this);
        }

        /// <summary>
        /// Sends nothing: the task is set to null and null is returned.
        /// </summary>
        public IThreadMessage LO(string number, string content, GEI type, ZALRELIN.Device.SyncCompletedHandler handler, out IDeviceTask task)
        {
            task = null;
            return null;
        }

        /// <summary>
        /// Copies the handler to a local first, so a concurrent unsubscribe can't make it null
        /// between the check and the call.
        /// </summary>
        internal void NHB(MessageEventArgs args)
        {
            XDI handler = this.notificationHandler;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Only clears the in-memory thread list and returns a TTK built with true; nothing reaches
        /// the device.
        /// </summary>
        public IDeviceTask XB(ZALRELIN.Device.SyncCompletedHandler handler, object state)
        {
            this.threads.ListClear();
            return new TTK(true, handler, state);
        }
    }

    internal class SmsThreadList : OUB<SmsThread, IMessageThread>, IMessageThreadCollection, System.Collections.ICollection, System.Collections.IEnumerable, ILoadable, IEditable, ISyncVersioned, ICommittable, HWH
    {
        private SMSManager owner;

        /// <summary>
        /// Highest thread id seen; loading raises it and each created thread bumps it. ListClear
        /// doesn't reset it, so ids keep rising across reloads.
        /// </summary>
        private int lastId;

        internal SmsThreadList(SMSManager owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Clears the list, then rebuilds it from the device's MsgThreadRecord array; a null array
        /// leaves the list empty and still reports success. Each thread is added with ListAdd and
        /// its id folded into lastId before AU is called on it, and its messages are wrapped and
        /// added to its HBB the same way.
        /// </summary>
        protected override bool XQ(ITK task, object state)
        {
            this.ListClear();
            ZALRELIN.Device.BlackBerry.Serialization.MsgThreadRecord[] threadRecords = this.owner.PS.RC.PHB<ZALRELIN.Device.BlackBerry.Serialization.MsgThreadRecord>();
            if (threadRecords != null)
            {
                ZALRELIN.Device.BlackBerry.Serialization.MsgThreadRecord[] records = threadRecords;
                for (int i = 0; i < records.Length; i++)
                {
                    ZALRELIN.Device.BlackBerry.Serialization.MsgThreadRecord threadRecord = records[i];
                    SmsThread thread = new SmsThread(this.owner, threadRecord);
                    this.ListAdd(thread);
                    this.lastId = System.Math.Max(this.lastId, thread.TB);
                    thread.AU();
                    // Items is iterated without a null check, so each thread record must carry an
                    // array, empty when the thread has no messages.
                    ZALRELIN.Device.BlackBerry.Serialization.MsgItemRecord[] items = threadRecord.Items;
                    for (int j = 0; j < items.Length; j++)
                    {
                        ZALRELIN.Device.BlackBerry.Serialization.MsgItemRecord itemRecord = items[j];
                        SmsItem message = new SmsItem(thread, itemRecord);
                        thread.HBB.ListAdd(message);
                        message.AU();
                    }
                }
            }
            return true;
        }

        IMessageThread IMessageThreadCollection.OD(int id)
        {
            return this.OD(id);
        }

        /// <summary>
        /// Scans linearly and returns the first thread with that id, or null.
        /// </summary>
        public SmsThread OD(int id)
        {
            System.Collections.Generic.IEnumerator<IMessageThread> enumerator = ((System.Collections.Generic.IEnumerable<IMessageThread>)this).GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    SmsThread thread = UNC.I(enumerator.Current);
                    if (thread.TB == id)
                    {
                        SmsThread result = thread;
                        return result;
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    enumerator.Dispose();
                }
            }
            return null;
        }

        IMessageThread IMessageThreadCollection.OD(string[] addresses)
        {
            return this.OD(addresses);
        }

        /// <summary>
        /// Returns the first thread for which CVK.I accepts its BQ together with the given
        /// addresses, or null.
        /// </summary>
        public SmsThread OD(string[] addresses)
        {
            System.Collections.Generic.IEnumerator<IMessageThread> enumerator = ((System.Collections.Generic.IEnumerable<IMessageThread>)this).GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    SmsThread thread = UNC.I(enumerator.Current);
                    if (CVK.I(thread.BQ, addresses))
                    {
                        SmsThread result = thread;
                        return result;
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    enumerator.Dispose();
                }
            }
            return null;
        }

        /// <summary>
        /// The id passed in goes to the constructor, but TB is then set to lastId + 1. Example:
        /// after threads 3 and 7 are loaded, the next created thread gets 8.
        /// </summary>
        IMessageThread IMessageThreadCollection.I(int id, string[] addresses, System.DateTime date)
        {
            SmsThread thread = new SmsThread(this.owner, id, addresses, date);
            thread.TB = this.lastId = this.lastId + 1;
            this.Add(thread);
            return thread;
        }

        /// <summary>
        /// Creates a thread with an empty address, name and snippet, a count of 0 and the current
        /// time.
        /// </summary>
        IMessageThread IMessageThreadCollection.I(int id)
        {
            return this.I(id, System.String.Empty, 0, System.String.Empty, System.String.Empty, System.DateTime.Now);
        }

        public SmsThread I(int id, string address, int count, string name, string snippet, System.DateTime date)
        {
            SmsThread thread = new SmsThread(this.owner, id, address, count, name, snippet, date);
            thread.TB = this.lastId = this.lastId + 1;
            this.Add(thread);
            return thread;
        }

        public DHK BB
        {
            get
            {
                return DHK.CB;
            }
        }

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

    internal class SmsItemList : PUB<SmsItem, IThreadMessage>, IThreadMessageCollection, System.Collections.ICollection, System.Collections.IEnumerable, ILoadable, IEditable, ISyncVersioned, ICommittable, HWH
    {
        private SmsThread thread;

        private int lastId;

        internal SmsItemList(SmsThread thread)
        {
            this.thread = thread;
        }

        /// <summary>
        /// Runs the base handling first. Then, for change kinds HV, CB and JV and only while the
        /// thread's FAB is IWH.JV, it calls BAB on the thread.
        /// </summary>
        protected override void OL(NWH e)
        {
            base.OL(e);
            JWH change = e.I;
            if (change != JWH.HV && change != JWH.CB && change != JWH.JV)
            {
                return;
            }
            if (this.thread.FAB != IWH.JV)
            {
                return;
            }
            this.thread.BAB();
        }

        /// <summary>
        /// Loading and the IR step both report success without reading or writing anything.
        /// </summary>
        protected override bool XQ(ITK task, object state)
        {
            return true;
        }

        protected override bool IR(ITK task, object state)
        {
            return true;
        }

        IThreadMessage IThreadMessageCollection.OD(int id)
        {
            return this.OD(id);
        }

        /// <summary>
        /// Returns the first message with that id, or null.
        /// </summary>
        public SmsItem OD(int id)
        {
            System.Collections.Generic.IEnumerator<IThreadMessage> enumerator = ((System.Collections.Generic.IEnumerable<IThreadMessage>)this).GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    SmsItem message = XNC.I(enumerator.Current);
                    if (message.TB == id)
                    {
                        SmsItem result = message;
                        return result;
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    enumerator.Dispose();
                }
            }
            return null;
        }

        /// <summary>
        /// Message ids count up from 1 per thread, continuing past ids already loaded
        /// from the backup.
        /// </summary>
        public SmsItem I()
        {
            // Raises the counter to the highest existing id before using it. Example: with
            // messages 2 and 5 present the new one gets id 6, and an empty list gives 1. The new
            // message is added only after the scan, so it doesn't count toward the maximum.
            SmsItem message = new SmsItem(this.thread);
            foreach (IThreadMessage existing in (System.Collections.Generic.IEnumerable<IThreadMessage>)this)
            {
                this.lastId = System.Math.Max(this.lastId, XNC.I(existing).TB);
            }
            message.TB = this.lastId = this.lastId + 1;
            this.Add(message);
            return message;
        }

        /// <summary>
        /// Fills a new message from I() with the type, number and content, a time from RJC.I
        /// applied to DateTime.Now, and PP set to KEI.IB.
        /// </summary>
        public SmsItem I(GEI type, string number, string content)
        {
            SmsItem message = this.I();
            message.NP = type;
            message.JP = number;
            message.MP = content;
            message.OP = RJC.I(System.DateTime.Now);
            message.PP = KEI.IB;
            return message;
        }

        IThreadMessage IThreadMessageCollection.I(GEI type, string number, string content)
        {
            return this.I(type, number, content);
        }

        /// <summary>
        /// Counts the messages whose UP flag is false; for an SmsItem that flag reads the record's
        /// Read field.
        /// </summary>
        public int NHB
        {
            get
            {
                int count = 0;
                System.Collections.Generic.IEnumerator<IThreadMessage> enumerator = ((System.Collections.Generic.IEnumerable<IThreadMessage>)this).GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        IThreadMessage current = enumerator.Current;
                        if (!current.UP)
                        {
                            count++;
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        enumerator.Dispose();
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
    /// Wraps a MsgItemRecord; each property except SP, FBB and LP reads or writes a record field.
    /// </summary>
    internal class SmsItem : GTB<MsgItemRecord>, IThreadMessage, DEI, IDeviceItem, IIntIdentifiable, ISyncItem
    {
        private SmsThread thread;

        /// <summary>
        /// Returns a new TTK built with false.
        /// </summary>
        public IDeviceTask AB(ZALRELIN.Device.SyncItemCompletedHandler handler, object state)
        {
            return new TTK(false, handler, state);
        }

        public int TB
        {
            get
            {
                return this.BT.Id;
            }
            internal set
            {
                this.BT.Id = value;
            }
        }

        public string JP
        {
            get
            {
                return this.BT.Number;
            }
            set
            {
                this.BT.Number = value;
            }
        }

        public string MP
        {
            get
            {
                return this.BT.Content;
            }
            set
            {
                this.BT.Content = value;
            }
        }

        public GEI NP
        {
            get
            {
                return this.BT.SmsType;
            }
            set
            {
                this.BT.SmsType = value;
            }
        }

        /// <summary>
        /// Converts the record's Time through RJC.Z on read and through RJC.I on write.
        /// </summary>
        public System.DateTime OP
        {
            get
            {
                return RJC.Z(this.BT.Time);
            }
            set
            {
                this.BT.Time = RJC.I(value);
            }
        }

        public KEI PP
        {
            get
            {
                return this.BT.SendState;
            }
            set
            {
                this.BT.SendState = value;
            }
        }

        public string RP
        {
            get
            {
                return this.BT.ContactId;
            }
            set
            {
                this.BT.ContactId = value;
            }
        }

        /// <summary>
        /// Returns the thread's id, or 0 for a message with no thread.
        /// </summary>
        public int SP
        {
            get
            {
                if (this.thread != null)
                {
                    return this.thread.TB;
                }
                return 0;
            }
        }

        public bool TP
        {
            get
            {
                return this.BT.Locked;
            }
            set
            {
                this.BT.Locked = value;
            }
        }

        public bool UP
        {
            get
            {
                return this.BT.Read;
            }
            set
            {
                this.BT.Read = value;
            }
        }

        public IEI FBB
        {
            get
            {
                return null;
            }
        }

        public string LP
        {
            get
            {
                return System.String.Empty;
            }
        }

        /// <summary>
        /// Links the message to the thread and copies the thread's id into ThreadId, so thread must
        /// not be null. BT must already hold a record, since only its fields are written.
        /// </summary>
        internal SmsItem(SmsThread thread)
        {
            this.thread = thread;
            BT.ThreadId = thread.TB;
        }

        internal SmsItem(SmsThread thread, string number, string content, GEI type)
        {
            this.thread = thread;
            BT.Number = number;
            BT.Content = content;
            BT.SmsType = type;
            BT.ThreadId = thread.TB;
        }

        /// <summary>
        /// Takes the loaded record as it is; ThreadId keeps the record's own value rather than
        /// being set from thread.
        /// </summary>
        internal SmsItem(SmsThread thread, ZALRELIN.Device.BlackBerry.Serialization.MsgItemRecord record)
        {
            this.thread = thread;
            this.BT = record;
        }
    }
}
