/*
 * Represents one connected phone and owns its libraries, calendar items, contacts and data
 * sources, all created in the constructor from the link object. The session is created lazily and
 * opened or closed under a lock on this instance. YB routes sync requests to an immediate TTK
 * result, a contact read (Z) or a read-and-update (XB); their completion sets the device state to
 * 2 and bumps syncVersion. Closing the session through VE invalidates both the device and contact
 * states.
 */
using System;
using A;
using ZALRELIN.Device;

namespace Symbian
{
    internal class PhoneDevice : FZH, FHK, IDisposable, NBI, IDeviceModule, ISyncVersioned
    {
        private NokiaDevice link;
        private LibraryCollection libraries;
        private CalendarItemList calendarItems;
        private ContactList contacts;
        private DataSources dataSources;
        private ZGK syncState;
        private int syncVersion;
        private NokiaContactSDK session;

        public PhoneDevice(NokiaDevice link)
        {
            this.link = link;
            libraries = new LibraryCollection(link);
            calendarItems = new CalendarItemList(this);
            contacts = new ContactList(this, link);
            dataSources = new DataSources();
        }

        ~PhoneDevice()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Reads the field into a local and replaces it with LEK.I before disposing, so the
        /// disposed instance is no longer reachable through session; the finalizer path runs the
        /// same steps.
        /// </summary>
        private void Dispose(bool disposing)
        {
            NokiaContactSDK current = session;
            if (current != null)
            {
                session = LEK.I;
                current.Dispose();
            }
        }

        /// <summary>
        /// OnUpdateCompleted is attached before IB starts the task, so the handler is in place
        /// however quickly the task finishes.
        /// </summary>
        public IDeviceTask XB(SyncCompletedHandler handler, object userData)
        {
            syncState = (ZGK)1;
            ITK task = contacts.CreateUpdateTask(handler, userData);
            ((KTK)task).FE += new SyncCompletedHandler(OnUpdateCompleted);
            task.IB();
            return task;
        }

        private void OnUpdateCompleted(object sender, SyncCompletedEventArgs e)
        {
            OnSyncCompleted(sender, e);
        }

        /// <summary>
        /// Mode 1 returns a TTK built with true without touching the phone. Mode 2 does the same
        /// when state is already 2 and otherwise starts a read. Mode 3 always starts a
        /// read-and-update, and any other value throws ArgumentOutOfRangeException.
        /// </summary>
        public IDeviceTask YB(OBI mode, SyncCompletedHandler handler, object userData)
        {
            switch (mode)
            {
                case (OBI)1:
                    return new TTK(true, handler, userData);
                case (OBI)2:
                    if (SyncState == (ZGK)2)
                    {
                        return new TTK(true, handler, userData);
                    }
                    return Z(handler, userData);
                case (OBI)3:
                    return XB(handler, userData);
                default:
                    throw new ArgumentOutOfRangeException(StringTable.Get(1288));
            }
        }

        public IDeviceTask ZB(OBI mode, SyncCompletedHandler handler, object userData)
        {
            return null;
        }

        public IDeviceTask Z(SyncCompletedHandler handler, object userData)
        {
            syncState = (ZGK)1;
            ITK task = contacts.CreateReadTask(handler, userData);
            ((KTK)task).FE += new SyncCompletedHandler(OnSyncCompleted);
            task.IB();
            return task;
        }

        private void OnSyncCompleted(object sender, SyncCompletedEventArgs e)
        {
            syncState = (ZGK)2;
            syncVersion++;
        }

        /// <summary>
        /// Sets both the device and the contact list to state 4 and bumps the version, so a later
        /// YB mode 2 call reads again instead of returning at once.
        /// </summary>
        internal void InvalidateSync()
        {
            syncState = (ZGK)4;
            contacts.SyncState = (ZGK)4;
            syncVersion++;
        }

        /// <summary>
        /// False when no session exists; otherwise the session's EB.
        /// </summary>
        public bool WE
        {
            get
            {
                return session != null && session.EB;
            }
        }

        public int XE
        {
            get
            {
                return 50;
            }
        }

        /// <summary>
        /// Creates the session on first use. If one already exists, VE closes it first, which also
        /// invalidates the sync state, and then BB is called on it. VE takes the same lock again,
        /// which works because Monitor locks are re-entrant on the same thread.
        /// </summary>
        public bool TE()
        {
            lock (this)
            {
                if (session == null)
                {
                    session = new NokiaContactSDK(this);
                }
                else
                {
                    VE(-1, null, KEK.I);
                }
                return session.BB();
            }
        }

        public void UE()
        {
            lock (this)
            {
                NokiaContactSDK current = session;
                if (current != null)
                {
                    current.hw();
                }
            }
        }

        public IDeviceTask VE()
        {
            return VE(-1, null, KEK.I);
        }

        /// <summary>
        /// With no session, closed stays true and the sync state is left as it is.
        /// </summary>
        public IDeviceTask VE(int timeout, SyncCompletedHandler handler, object userData)
        {
            lock (this)
            {
                bool closed = true;
                NokiaContactSDK current = session;
                if (current != null)
                {
                    InvalidateSync();
                    closed = current.CB();
                }
                return new TTK(closed, handler, userData);
            }
        }

        /// <summary>
        /// Unlike TE, this getter only creates the session and never calls BB on it, so
        /// ContactList.LoadItems gets the object as it stands.
        /// </summary>
        internal NokiaContactSDK Session
        {
            get
            {
                lock (this)
                {
                    if (session == null)
                    {
                        session = new NokiaContactSDK(this);
                    }
                    return session;
                }
            }
        }

        public NZH YT
        {
            get
            {
                return libraries;
            }
        }

        public ContactList Contacts
        {
            get
            {
                return contacts;
            }
        }

        LZH FZH.KQ
        {
            get
            {
                return contacts;
            }
        }

        public MZH EH
        {
            get
            {
                return calendarItems;
            }
        }

        public HZH ZT
        {
            get
            {
                return dataSources;
            }
        }

        public ZGK SyncState
        {
            get
            {
                return syncState;
            }
        }

        public int SyncVersion
        {
            get
            {
                return syncVersion;
            }
        }

        public AHK CB
        {
            get
            {
                return (AHK)3;
            }
        }

        internal NokiaDevice Link
        {
            get
            {
                return link;
            }
        }

        public OZH XF
        {
            get
            {
                return (OZH)112;
            }
        }
    }
}
