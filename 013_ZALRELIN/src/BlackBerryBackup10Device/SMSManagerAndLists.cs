/*
 * Provides the message module of a TZB package: an SMSManager that owns a list of threads and a
 * flat list of SMS items, and the item type those lists hold. Many creation and sync entry points
 * return null. The one that does work is SmsThreadList.Z, which starts an XEC task only when the
 * package reports VC. The message count PO depends on which list has reached the Synced state.
 * SmsItem wraps an SmsRecord and, when built from a stored record, loads its attachments into a
 * GEC list marked Synced.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using ZALRELIN.Device;
using ZALRELIN.Device.BlackBerry;

using BlackBerryBackup10Device.GKB;

using BlackBerryBackupDevice;
using BlackBerryBackupDevice.GKB;
using BlackBerryBackupDevice.YJB;

namespace BlackBerryBackup10Device
{
    internal class SMSManager : WDI, IDeviceModule
    {
        private TZB mPackage;

        internal SmsThreadList mMessages; //map to incoming folder
        internal SmsItemList mSMSs; //map to outbox folder

        public SMSManager(TZB aPackage)
        {
            mPackage = aPackage;
            // The item list is built with the manager constructor, so it has no owning thread.
            mMessages = new SmsThreadList(this);
            mSMSs = new SmsItemList(this);
        }

        /// <summary>
        /// Sends nothing: the out task and the return value are both null.
        /// </summary>
        public IThreadMessage LO(string aPhoneNumber, string aContent, GEI aMessageType, ZALRELIN.Device.SyncCompletedHandler aCallback, out IDeviceTask oSyncOperation)
        {
            oSyncOperation = null;
            return null;
        }

        public IDeviceTask XB(SyncCompletedHandler aComplete, object aUserState)
        {
            return null;
        }

        public TZB PS { get { return mPackage; } }

        /// <summary>
        /// Threads take priority. When the thread list is Synced, the result is the sum of each
        /// thread's HBB count, so threads with 3 and 5 give 8. Otherwise it is the item list's
        /// Count if that list is Synced, else 0.
        /// </summary>
        public int PO
        {
            get
            {
                if (mMessages.SyncState == ZGK.Synced)
                {
                    //iterate through all the messages and add up all the recipients
                    int count = 0;
                    SmsThread message;
                    foreach (IMessageThread item in mMessages)
                    {
                        message = (SmsThread)item;
                        // Casting HBB to ICollection throws InvalidCastException if a thread's
                        // collection doesn't implement it.
                        count += ((ICollection)message.HBB).Count;
                    }
                    return count;
                }
                else if (mSMSs.SyncState == ZGK.Synced)
                {
                    return mSMSs.Count;
                }
                else
                {
                    return 0;
                }
            }
        }

        public IMessageThreadCollection DBB { get { return mMessages; } }
        public IThreadMessageCollection EBB { get { return mSMSs; } }


        public CEI IC
        {
            // Reports both the Messages and the Sms flags.
            get { return CEI.Messages | CEI.Sms; }
        }

        public event XDI TO;
    }
    internal class SmsThreadList : DataItemList<SmsThread, IMessageThread>, IMessageThreadCollection, ICollection, IEnumerable, ILoadable, IEditable, ISyncVersioned, ICommittable, HWH
    {
        private SMSManager mMsgDB;

        private ZGK mState;

        public SmsThreadList(SMSManager aMsgDB)
        {
            mMsgDB = aMsgDB;
        }

        public IMessageThread I(int aMessageId)
        {
            return null;
        }

        public IMessageThread I(int aMessageId, string[] aRecipients, DateTime aSentTime)
        {
            return null;
        }

        /// <summary>
        /// Each element is cast to IIntIdentifiable, so an element that lacks it throws
        /// InvalidCastException. Returns the first id match or null.
        /// </summary>
        public IMessageThread OD(int aMessageId)
        {
            foreach (IMessageThread message in this)
            {
                if (((IIntIdentifiable)message).TB == aMessageId)
                {
                    return message;
                }
            }
            return null;
        }

        /// <summary>
        /// Compares the recipient arrays by their contents, so an array with equal contents will
        /// match.
        /// </summary>
        public IMessageThread OD(string[] aRecipients)
        {
            foreach (IMessageThread message in this)
            {
                if (StringUtils.StringArrayEquals(message.BQ, aRecipients))
                {
                    return message;
                }
            }
            return null;
        }

        public IDeviceTask AB(SyncCompletedHandler aComplete, ZALRELIN.Device.SyncItemCompletedHandler aItemComplete, object aUserState)
        {
            return null;
        }

        /// <summary>
        /// Starts an XEC task on the manager only when the package's VC is true, and returns it
        /// whatever IB reports. Otherwise a new ITK is returned, so the result is never null.
        /// </summary>
        public IDeviceTask Z(SyncCompletedHandler aComplete, object aUserState)
        {
            if (mMsgDB.PS.VC)
            {
                XEC op = new XEC(mMsgDB, aComplete, aUserState);
                bool result = op.IB();
                return op;
            }
            else
            {
                return new ITK();
            }
        }

        public IDeviceTask AB(SyncCompletedHandler aComplete, object aUserState)
        {
            return null;
        }

        public SMSManager IGB { get { return mMsgDB; } }
        public DHK BB { get { return DHK.MessageList; } }

        public ZGK SyncState
        {
            get { return mState; }
            // Only code in this assembly can change the state that PO reads.
            internal set { mState = value; }
        }

        public AHK CB { get { return AHK.Messages; } }

        void IMessageThreadCollection.Clear()
        {
            base.Clear();
        }

        bool IMessageThreadCollection.RN(IMessageThread aItem)
        {
            return base.Remove(aItem);
        }

        void IMessageThreadCollection.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IMessageThread IMessageThreadCollection.this[int index]
        {
            get { return base[index]; }
        }

        int ISyncVersioned.SyncVersion
        {
            get { return base.SyncVersion; }
        }
    }
    internal class SmsItemList : DataItemList<SmsItem, IThreadMessage>, IThreadMessageCollection, ICollection, IEnumerable, ILoadable, IEditable, ISyncVersioned, ICommittable, HWH
    {
        private SMSManager mMsgDB;
        private SmsThread mMess;

        private ZGK mState;

        /// <summary>
        /// Thread-owned list: the manager comes from the thread's IGB.
        /// </summary>
        public SmsItemList(SmsThread aConv)
        {
            mMess = aConv;
            mMsgDB = aConv.IGB;
            mMess = aConv;
        }

        /// <summary>
        /// Manager-owned list, as SMSManager builds it; its thread stays null.
        /// </summary>
        public SmsItemList(SMSManager aMsgDB)
        {
            mMsgDB = aMsgDB;
        }

        /// <summary>
        /// Returns null without adding an item; Z and AB below also return null.
        /// </summary>
        public IThreadMessage I(GEI smsType, string number, string text)
        {
            return null;
        }

        public IThreadMessage OD(int aMessageId)
        {
            foreach (IThreadMessage message in this)
            {
                if (((IIntIdentifiable)message).TB == aMessageId)
                {
                    return message;
                }
            }
            return null;
        }

        public IDeviceTask Z(SyncCompletedHandler aComplete, object aUserState)
        {
            return null;
        }

        public IDeviceTask AB(SyncCompletedHandler aComplete, object aUserState)
        {
            return null;
        }


        public DHK BB { get { return DHK.MessageList; } }

        public ZGK SyncState
        {
            get { return mState; }
            // Public setter, unlike the thread list's internal one.
            set { mState = value; }
        }

        public AHK CB { get { return AHK.Messages; } }

        void IThreadMessageCollection.Clear()
        {
            base.Clear();
        }

        bool IThreadMessageCollection.RN(IThreadMessage aItem)
        {
            return base.Remove(aItem);
        }

        void IThreadMessageCollection.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IThreadMessage IThreadMessageCollection.this[int index]
        {
            get { return base[index]; }
        }

        int ISyncVersioned.SyncVersion
        {
            get { return base.SyncVersion; }
        }
    }
    internal class SmsItem : GTB<SmsRecord>, IThreadMessage, DEI, IDeviceItem, IIntIdentifiable, ISyncItem
    {
        private SmsThread mMessage;
        private GEC mFiles;

        /// <summary>
        /// New messages get the current local time. mFiles stays null, so FBB returns null for
        /// them.
        /// </summary>
        public SmsItem(SmsThread aMessage, string aPhoneNumber, string aContent, GEI aMessageType)
        {
            mMessage = aMessage;
            BT.Number = aPhoneNumber;
            BT.Content = aContent;
            BT.SmsType = aMessageType;
            BT.Time = DateTime.Now;
        }

        public SmsItem(SmsThread aMessage, SmsRecord aData)
        {
            mMessage = aMessage;
            // The given record replaces BT as a whole.
            BT = aData;

            mFiles = new GEC(this);

            // Each attachment record becomes an FEC in the GEC list; a null Attachments list
            // throws NullReferenceException.
            foreach (BB10SmsAttachRecord attachment in aData.Attachments)
            {
                FEC file = new FEC(this, attachment);
                mFiles.Add(file);
            }

            // Marked Synced only after every attachment has been added.
            mFiles.SyncState = ZGK.Synced;
        }

        public IDeviceTask AB(SyncItemCompletedHandler aComplete, object aUserState)
        {
            return null;
        }

        public SmsThread NHB { get { return mMessage; } }
        public IEI FBB { get { return mFiles; } }

        public string JP
        {
            get { return BT.Number; }
            set { BT.Number = value; }
        }

        public string LP
        {
            get { return BT.Subject; }
            set { BT.Subject = value; }
        }

        public string MP
        {
            get { return BT.Content; }
            set { BT.Content = value; }
        }

        public GEI NP
        {
            get { return BT.SmsType; }
            set { BT.SmsType = value; }
        }

        public DateTime OP
        {
            get { return BT.Time; }
            set { BT.Time = value; }
        }

        public KEI PP
        {
            get { return BT.SendState; }
            set { BT.SendState = value; }
        }

        public string RP
        {
            get { return BT.ContactId; }
            set { BT.ContactId = value; }
        }

        /// <summary>
        /// Read-only: the thread id comes only from the record.
        /// </summary>
        public int SP
        {
            get { return BT.ThreadId; }
        }

        public bool TP
        {
            get { return BT.Locked; }
            set { BT.Locked = value; }
        }

        public bool UP { get { return BT.Read; } set { BT.Read = value; } }

        /// <summary>
        /// The record's integer Id, which the lists' OD methods match against through
        /// IIntIdentifiable.
        /// </summary>
        public int TB { get { return BT.Id; } }
    }
}
