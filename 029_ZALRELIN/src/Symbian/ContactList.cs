/*
 * Holds the contacts read from the phone and runs their loading and committing as ITK tasks. Z and
 * the two Create*Task methods wrap ReadItems or ReadAndUpdateItems in a task; both clear the list
 * and call LoadItems, which pulls contacts from the device session and reports progress. AB
 * gathers the changed contacts into one RUK batch, and OnChangesCommitted, the batch's completion
 * handler, sets syncState and bumps syncVersion. syncState is 1 while reading, 3 while committing,
 * and 2 or 4 afterwards.
 */
#define TRACE

using System;
using System.Collections.Generic;
using System.Diagnostics;
using A;
using ZALRELIN.Device;

namespace Symbian
{
    internal class ContactList : DataItemList<TAK, PZH>, LZH, ILoadable, IEditable, ISyncVersioned, ICommittable, HWH
    {
        private PhoneDevice device;
        private NokiaDevice link;
        private ZGK syncState;
        private int syncVersion;
        /// <summary>
        /// Static, so it is shared by every ContactList and holds the id most recently generated by
        /// any of them.
        /// </summary>
        private static int lastId;

        internal ContactList(PhoneDevice device, NokiaDevice link)
        {
            this.device = device;
            this.link = link;
        }

        /// <summary>
        /// The id comes from a Random seeded with a fresh Guid hash and is not checked against
        /// existing contacts.
        /// </summary>
        public PZH I()
        {
            TAK contact = new TAK(device);
            Random random = new Random(Guid.NewGuid().GetHashCode());
            lastId = random.Next();
            contact.TB = lastId;
            Add(contact);
            return contact;
        }

        /// <summary>
        /// Builds on I(), so the contact is already in the list and has its id before the three
        /// fields are set.
        /// </summary>
        public PZH I(string firstField, string secondField, string thirdField)
        {
            PZH contact = I();
            contact.OG = firstField;
            contact.QG = secondField;
            contact.RG = thirdField;
            return contact;
        }

        /// <summary>
        /// Returns the first contact that has any GH entry whose WH equals address, ignoring case,
        /// or null; in the worst case every entry of every contact is visited.
        /// </summary>
        public PZH CG(string address)
        {
            foreach (PZH entry in (IEnumerable<PZH>)this)
            {
                TAK contact = NEK.I(entry);
                foreach (IAI item in (IEnumerable<IAI>)contact.GH)
                {
                    if (string.Compare(item.WH, address, true) == 0)
                    {
                        return contact;
                    }
                }
            }
            return null;
        }

        PZH LZH.OD(int id)
        {
            return FindById(id);
        }

        public TAK FindById(int id)
        {
            foreach (PZH entry in (IEnumerable<PZH>)this)
            {
                TAK contact = NEK.I(entry);
                if (contact.TB == id)
                {
                    return contact;
                }
            }
            return null;
        }

        public IDeviceTask Z(SyncCompletedHandler handler, object userData)
        {
            syncState = (ZGK)1;
            ITK task = CreateReadTask(handler, userData);
            task.IB();
            return task;
        }

        internal ITK CreateReadTask(SyncCompletedHandler handler, object userData)
        {
            ITK task = new ITK(new USK(ReadItems), null, handler, userData);
            return task;
        }

        internal ITK CreateUpdateTask(SyncCompletedHandler handler, object userData)
        {
            ITK task = new ITK(new USK(ReadAndUpdateItems), null, handler, userData);
            return task;
        }

        /// <summary>
        /// The session's AB is set to a DBK wrapping task.JC before the read, so the session
        /// reports progress into the same task.
        /// </summary>
        private void LoadItems(ITK task)
        {
            NokiaContactSDK session = device.Session;
            ((NokiaPIMContentSDK)session).AB = new DBK(task.JC);
            // Reads from index 0 with 50 as the second argument; progress is then set to 50, and
            // the rest of the range up to 100 covers adding the items.
            List<TAK> items = session.AB(0, 50);
            ((KTK)task).JC(50);
            int loaded = 0;
            int lastProgress = 50;
            foreach (TAK item in items)
            {
                loaded++;
                base.ListAdd(item);
                item.AU();
                // With 4 items, progress runs 62, 75, 87, 100 because of integer division (50 +
                // 1*50/4 = 62), and JC is called only when the value changes. An empty result
                // never enters the loop, so there is no division by zero.
                int progress = 50 + loaded * 50 / items.Count;
                if (progress != lastProgress)
                {
                    ((KTK)task).JC(progress);
                    lastProgress = progress;
                }
            }
            // Version and state change only after every item has been added; an exception in the
            // loop skips both and leaves the callers to set state 4.
            syncVersion++;
            syncState = (ZGK)2;
        }

        /// <summary>
        /// Opens the session with device.TE, loads all contacts, calls GF on each, commits through
        /// AB and calls BE on that task, clears the list again and hands the device to AQK.I. Any
        /// failure sets state 4 and is rethrown as an ArgumentException that keeps only the
        /// message.
        /// </summary>
        private bool ReadAndUpdateItems(ITK task, object state)
        {
            base.ListClear();
            try
            {
                device.TE();
                LoadItems(task);

                foreach (PZH entry in (IEnumerable<PZH>)this)
                {
                    NEK.I(entry).GF();
                }

                IDeviceTask commit = AB(null, KEK.I);
                commit.BE();
                base.ListClear();
                AQK.I((FHK)device, (SyncCompletedHandler)null, KEK.I);
            }
            catch (Exception ex)
            {
                syncState = (ZGK)4;
                throw new ArgumentException(ex.Message);
            }
            // Within this class, only OnChangesCommitted moves state from the 3 set by AB back to
            // 2, so true here depends on the commit result.
            return syncState == (ZGK)2;
        }

        /// <summary>
        /// Unlike ReadAndUpdateItems, a failure here is only traced with a string-table message
        /// plus the exception text and reported as false, not thrown.
        /// </summary>
        internal bool ReadItems(ITK task, object state)
        {
            base.ListClear();
            try
            {
                LoadItems(task);
            }
            catch (Exception ex)
            {
                syncState = (ZGK)4;
                Trace.WriteLine(NDK.I(StringTable.Get(1303), ex.Message));
            }
            return syncState == (ZGK)2;
        }

        public IDeviceTask AB(SyncCompletedHandler handler, object userData)
        {
            return AB(handler, null, userData);
        }

        /// <summary>
        /// Each change from GetChanges becomes one task added to the batch before the batch starts.
        /// OnChangesCommitted is registered as the batch's own handler next to the caller's
        /// handler; with no changes the batch starts empty.
        /// </summary>
        public IDeviceTask AB(SyncCompletedHandler handler, SyncItemCompletedHandler itemHandler, object userData)
        {
            syncState = (ZGK)3;
            RUK batch = new RUK(new SyncCompletedHandler(OnChangesCommitted), handler, itemHandler, userData);
            TAK[] changes = base.GetChanges();
            for (int i = 0; i < (int)MEK.I(changes); i++)
            {
                ITK task = changes[i].AF(itemHandler, KEK.I);
                batch.VF(task);
            }
            ((ITK)batch).IB();
            return batch;
        }

        private void OnChangesCommitted(object sender, SyncCompletedEventArgs e)
        {
            // Only result 1 counts as success and every other result gives state 4; the version is
            // bumped in both cases.
            if (e.Result == (IHK)1)
            {
                syncState = (ZGK)2;
            }
            else
            {
                syncState = (ZGK)4;
            }
            syncVersion++;
        }

        public DHK BB
        {
            get
            {
                return (DHK)7;
            }
        }

        public ZGK SyncState
        {
            get
            {
                return syncState;
            }
            internal set
            {
                syncState = value;
            }
        }

        public AHK CB
        {
            get
            {
                return (AHK)3;
            }
        }

        void LZH.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        PZH LZH.this[int index]
        {
            get
            {
                return base[index];
            }
        }

        /// <summary>
        /// This class's own counter, which LoadItems and OnChangesCommitted increase.
        /// </summary>
        int ISyncVersioned.SyncVersion
        {
            get
            {
                return syncVersion;
            }
        }
    }
}
