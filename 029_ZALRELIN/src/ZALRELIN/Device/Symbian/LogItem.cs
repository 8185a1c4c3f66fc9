/*
 * Models one message inside a log entry, with its fields kept in a nested record and exposed
 * through paired properties. LogItemList creates an item, and NHB later loads it from the device.
 * The public NHB overload wraps the private worker in an operation. The worker finds the
 * recipient-info field id, has a NokiaMessageSDK reader fill the item, and moves PP from Synching
 * to Synched. The unsafe helper turns a native array of recipient records into a
 * semicolon-separated remote key, and GetMessageStatus maps raw device statuses to sync states.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZALRELIN.Device;
using System.Runtime.InteropServices;

namespace ZALRELIN.Device.Symbian
{
    /// <summary>
    /// One stored message: its fields live in LogItemRecord, and it belongs to the log it was constructed
    /// with.
    /// </summary>
    internal class LogItem : GTB<LogItem.LogItemRecord>, IThreadMessage, KBK, DEI, IDeviceItem, IIntIdentifiable, ISyncItem
    {
        #region Internal Methods
        public class LogItemRecord : HTB // data
        {
            public int I;
            public string fk;
            public string Z;
            public GEI fl;
            public DateTime fm;
            public KEI fn;
            public string AB;
            public int fo;
            public bool fp;
            public bool fq;
            public int fr;
            public byte[] fs;
        }
        #endregion

        /// <summary>
        /// Owning entry; it supplies the SP id at construction and, through IGB and PS, the device
        /// path the worker uses.
        /// </summary>
        private LogEntry parentLog;

        internal LogItem(LogEntry parentLog)
        {
            this.parentLog = parentLog;
            // Seeds a new Random from a GUID hash and takes one Next() value between 0 and
            // int.MaxValue - 1; nothing compares it with ids already present, and id lookups
            // return the first match.
            BT.I = new Random(Guid.NewGuid().GetHashCode()).Next();
            // SP has no setter, so the owner's TB is captured here and changes only when fo is
            // written directly, as AddCopy does.
            BT.fo = parentLog.TB;
        }

        internal LogItem(LogEntry parentLog, string remoteKey, string parentId, GEI logType)
        {
            this.parentLog = parentLog;
            BT.I = new Random(Guid.NewGuid().GetHashCode()).Next();
            BT.Z = remoteKey;
            BT.fk = parentId;
            BT.fl = logType;
            BT.fo = parentLog.TB;
        }

        #region Internal Methods
        private unsafe void NHB(IntPtr recipientsInfoArray, int recipientsCount)
        {
            // A null array clears the remote key instead of leaving the previous one.
            if (!IntPtr.Zero.Equals(recipientsInfoArray))
            {
                StringBuilder RecipientsAddress = new StringBuilder();
                // Walks recipientsCount consecutive NWJ structs, so the count must match the
                // length of the native array.
                NWJ* p = (NWJ*)recipientsInfoArray;
                for (int i = 0; i < recipientsCount; i++)
                {
                    // Each address is followed by a semicolon, so recipients a and b give a;b;
                    // with a trailing separator.
                    RecipientsAddress.Append(Marshal.PtrToStringAuto(p->I)).Append(";");
                    p++;
                }
                this.JP = RecipientsAddress.ToString();
            }
            else
            {
                this.JP = string.Empty;
            }
        }

        /// <summary>
        /// Turns a raw device status into a sync state. Unread maps to UnRead and read to Received;
        /// any value not listed gives UnRead.
        /// </summary>
        internal static KEI GetMessageStatus(int status)
        {
            switch (status)
            {
                case 1: //EMFMessageStatusUnread
                    return KEI.UnRead;
                case 4: //EMFMessageStatusRead
                    return KEI.Received;
                case 2: //EMFMessageStatusPending
                    return KEI.Sending;
                case 3: //EMFMessageStatusSending
                    return KEI.Synched;
                case 5: //EMFMessageStatusSent
                    return KEI.Sent;
                default:
                    return KEI.UnRead;
            }
        }

        internal IDeviceTask NHB(SyncCompletedHandler completedHandler, object state)
        {
            // Same pattern as the list populates: the private worker is wrapped with the handler
            // and state, and IB is called before the task is returned.
            ITK operation = new ITK(new USK(NHB), null, completedHandler, state);
            operation.IB();
            return operation;
        }

        private bool NHB(ITK operation, object state)
        {
            ((KTK)operation).JC(0);
            // PP stays Synching for the whole load; with no try or finally here, an exception from
            // either reader leaves it at Synching.
            this.PP = KEI.Synching;

            List<NokiaPIMFolder> fieldValues = null;
            // The content reader is disposed before its field list is walked; only its AB list is
            // kept.
            using (NokiaPIMContentSDK messageWayIdEnumerator = new NokiaPIMContentSDK(this.parentLog.IGB.PS.FC.DE.XX, 4)) // Message Details
            {
                messageWayIdEnumerator.DB(0, 20);
                fieldValues = messageWayIdEnumerator.AB;
            }
            foreach (NokiaPIMFolder mmDetail in fieldValues)
            {
                // Only the first field whose name matches, ignoring case, sets HV; if none
                // matches, HV keeps its previous value.
                if(string.Equals(mmDetail.Name, "RecipientInfoArray", StringComparison.CurrentCultureIgnoreCase))
                {
                    this.HV = mmDetail.Id;
                    break;
                }
            }
            ((KTK)operation).JC(20);

            // The message reader is opened for this item's NP and fills the item through BB(this).
            using (NokiaMessageSDK reader = new NokiaMessageSDK(this.parentLog.IGB, this.NP))
            {
                reader.BB(this);
            }
            base.AU();

            ((KTK)operation).JC(100);
            this.PP = KEI.Synched;
            return true;
        }
        #endregion

        #region IHasAssociatedItem Members
        public IEI FBB // AssociatedItem
        {
            get 
            {
                // not supported
                return null;
            }
        }
        #endregion

        #region MessageItem Specific
        /// <summary>
        /// A plain auto-property, kept apart from QGB, which is stored on the record.
        /// </summary>
        internal byte[] MMSData { get; set; }
        #endregion

        #region IDataItem Members
        public string MP // ParentId
        {
            get { return BT.fk; }
            set { BT.fk = value; }
        }

        public string RP // Summary
        {
            get { return BT.AB; }
            set { BT.AB = value; }
        }

        public int TB // Id
        {
            get { return BT.I; }
        }

        public bool TP
        {
            get { return BT.fp; }
            set { BT.fp = value; }
        }

        public string JP // Remotekey
        {
            get { return BT.Z; }
            set { BT.Z = value; }
        }

        public bool UP
        {
            get { return BT.fq; }
            set { BT.fq = value; }
        }

        public KEI PP // SyncState
        {
            get { return BT.fn; }
            set { BT.fn = value; }
        }
        #endregion

        #region ILogEntry Members

        public GEI NP // LogType
        {
            get { return BT.fl; }
            set { BT.fl = value; }
        }

        public int SP // ParentSetId
        {
            get { return BT.fo; }
        }

        public DateTime OP // Timestamp
        {
            get { return BT.fm; }
            set { BT.fm = value; }
        }
        #endregion

        #region IInternalLogEntry Members

        /// <summary>
        /// Writes the same record field as TB, which is read-only, so this is the way to change an
        /// item's id.
        /// </summary>
        public int PGB // Id
        {
            get { return BT.I; }
            set { BT.I = value; }
        }

        /// <summary>
        /// The load worker stores a folder id here, and AddCopy reads the same value as a raw
        /// status for GetMessageStatus.
        /// </summary>
        public int HV
        {
            get { return BT.fr; }
            set { BT.fr = value; }
        }

        public byte[] QGB
        {
            get { return BT.fs; }
            set { BT.fs = value; }
        }
        #endregion

        #region ILogEntry Members

        /// <summary>
        /// Always returns an empty string; assigned values are discarded.
        /// </summary>
        public string LP
        {
            get { return string.Empty; }
            set { }
        }
        #endregion
    }
}
