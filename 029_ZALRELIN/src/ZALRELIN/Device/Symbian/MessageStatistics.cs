/*
 * Gathers message counters and storage figures from the device. MessageStatistics reads three
 * totals through content readers, then opens the device file system and walks the entries it
 * returns recursively, counting items flagged for active receive by type (SMS, WAP or MMS) and
 * summing their sizes into MessageStatItem counters. MessageStorageSpaceInfos queries total, free
 * and dynamic space for two named stores through DYJ and records the figures in
 * MessageStorageSpaceInfo objects. Both refreshers follow one pattern: Z sets Active and starts an
 * operation, the worker ends in Complete or Error, and a run that completes raises a sync version
 * by one.
 */
using System;
using System.Diagnostics;
using ZALRELIN.Device;

namespace ZALRELIN.Device.Symbian
{
    internal class MessageStatistics : PEI, ISyncVersioned
    {
        private NokiaDevice device;
        /// <summary>
        /// Handle provider resolved once from the device's RC; each Reload opens and closes a
        /// connection on it.
        /// </summary>
        private NokiaFileManager platform;
        /// <summary>
        /// Active while a refresh runs, then Complete or Error.
        /// </summary>
        private ZGK dataSetState;
        /// <summary>
        /// Rises by one after each Populate whose try block finishes without an exception.
        /// </summary>
        private int syncVersion;
        /// <summary>
        /// Each counter starts unknown, with count and size at -1, and changes only when Populate
        /// or Reload writes to it.
        /// </summary>
        private MessageStatItem imsiCount;
        private MessageStatItem messageWayStoreCount;
        private MessageStatItem messageWayCount;
        private MessageStatItem totalCount;
        private MessageStatItem smsCount;
        private MessageStatItem wapCount;
        private MessageStatItem mmsCount;
        private MessageStatItem reservedCount1;
        private MessageStatItem reservedCount2;
        private MessageStatItem reservedCount3;
        private MessageStatItem reservedCount4;
        private MessageStatItem reservedCount5;
        private MessageStatItem reservedCount6;
        private MessageStatItem nextTransactionId;
        private MessageStatItem mmsNextTransactionId;
        private MessageStatItem wapNextTransactionId;
        private MessageStatItem smsTransactionId;
        private MessageStatItem mmsTransactionId;
        private MessageStatItem wapTransactionId;
        private MessageStatItem bipLastTxId;
        private MessageStatItem gprsSmsLastTxId;
        private MessageStatItem lastTxId;
        private MessageStatItem handlerAddress;
        private MessageStatItem portNumber;

        internal MessageStatistics(NokiaDevice device)
        {
            this.device = device;
            platform = ZEK.I(device.RC);
            imsiCount = new MessageStatItem();
            messageWayStoreCount = new MessageStatItem();
            messageWayCount = new MessageStatItem();
            totalCount = new MessageStatItem();
            smsCount = new MessageStatItem();
            mmsCount = new MessageStatItem();
            wapCount = new MessageStatItem();
            reservedCount1 = new MessageStatItem();
            reservedCount3 = new MessageStatItem();
            reservedCount2 = new MessageStatItem();
            reservedCount4 = new MessageStatItem();
            reservedCount5 = new MessageStatItem();
            reservedCount6 = new MessageStatItem();
            nextTransactionId = new MessageStatItem();
            mmsNextTransactionId = new MessageStatItem();
            wapNextTransactionId = new MessageStatItem();
            smsTransactionId = new MessageStatItem();
            mmsTransactionId = new MessageStatItem();
            wapTransactionId = new MessageStatItem();
            bipLastTxId = new MessageStatItem();
            gprsSmsLastTxId = new MessageStatItem();
            lastTxId = new MessageStatItem();
            handlerAddress = new MessageStatItem();
            portNumber = new MessageStatItem();
        }

        #region Internal Methods

        public IDeviceTask Z(SyncCompletedHandler completedHandler, object state) // Refresh
        {
            dataSetState = ZGK.Active;
            ITK operation = new ITK(new USK(Populate), null, completedHandler, state);
            operation.IB();
            return operation;
        }

        private bool Populate(ITK operation, object state)
        {
            try
            {
                string path = this.device.FC.DE.XX;
                // Each count uses a fresh reader on the device path with a different mode
                // argument, and the reader is disposed right after its single hv() call.
                using (NokiaPIMContentSDK ce = new NokiaPIMContentSDK(path, 1))
                {
                    imsiCount.Z = ce.hv(); // GetImsiCount
                }
                // Accumulated in a local and assigned once, so the stored count is written only
                // after the read succeeds.
                int zeroPointCount = 0;
                using (NokiaPIMContentSDK ce = new NokiaPIMContentSDK(path, 4))
                {
                    zeroPointCount += ce.hv(); // GetMessageWayStoreCount
                }

                messageWayStoreCount.Z = zeroPointCount;
                using (NokiaPIMContentSDK ce = new NokiaPIMContentSDK(path, 5))
                {
                    messageWayCount.Z = ce.hv(); // GetMessageWayCount
                }

                // Sum of the two reads, e.g. 12 and 30 give 42; setting Z on these items also
                // clears their unknown flag.
                totalCount.Z = messageWayStoreCount.Z + messageWayCount.Z;

                // The per-type counters and their sizes are reset to 0 before Reload adds to them.
                smsCount.Z = 0;
                wapCount.Z = 0;
                mmsCount.Z = 0;
                // Subtracting the current size brings it to 0 from any value: an unknown -1 gets
                // +1, and a previous 300 gets -300.
                smsCount.FB(-smsCount.I);
                wapCount.FB(-wapCount.I);
                mmsCount.FB(-mmsCount.I);

                // Reload catches its own exceptions, so a failure while counting never reaches the
                // catch below; the refresh still ends Complete, with the counters as far as they
                // got.
                Z("Batch");
                dataSetState = ZGK.Complete;
                // The version rises only when every step above ran without an exception escaping.
                syncVersion++;
            }
            catch
            {
                dataSetState = ZGK.Error;
            }

            return dataSetState == ZGK.Complete;
        }

        /// <summary>
        /// Public, and it does not reset the counters, so calling it outside Populate adds onto the
        /// previous totals.
        /// </summary>
        public void Z(string order) // Reload
        {
	        IntPtr emoPointer = platform.OpenFileSystem(); // Connect EMF platform
	        try
	        {
		        // A zero handle skips counting without raising an error, and dataSetState is left
		        // as it was.
		        if(!emoPointer.Equals(IntPtr.Zero))
		        {
                    CountMessageWays(order, emoPointer);
                    dataSetState = ZGK.Complete;
		        }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                Trace.WriteLine(ex.StackTrace);
            }
            finally
            {
                // Runs on every path, including when OpenFileSystem returned zero.
                bool disconnectResult = platform.CloseFileSystem(emoPointer); // Disconnect EMF platform
            }
	    }

        internal void CountMessageWays(string order, IntPtr emoPointer)
        {
            // Each element returned by KK supplies Z, which goes to JK for the items to count and
            // is then used as the order for the recursive call; the walk is therefore depth first
            // and stops wherever KK gives an empty array.
            ABI[] entries = platform.KK(order, emoPointer);

            foreach (ABI entry in entries)
            {
                ABI[] items = platform.JK(entry.Z, emoPointer);
                foreach (ABI item in items)
                {
                    // Only bit 0x0001 of BB is tested; items without it are skipped whatever their
                    // type.
                    if (((int)item.BB & 0x0001) == 0x0001) // EMFMessageWayActiveReceive
                    {
                        // Types are checked in the order SMS, WAP, MMS, and each item counts under
                        // its first match only; e.g. two SMS items of 100 and 250 bytes leave
                        // smsCount at count 2 and size 350 after the reset.
                        if (NokiaPhotoManager.NHB(item.I)) //EMFMessageWayTypeSMS
                        {
                            smsCount.FB();
                            smsCount.FB(item.AB); // msgSize
                        }
                        else if (NokiaMovieManager.NHB(item.I)) //EMFMessageWayTypeWAP
                        {
                            wapCount.FB(); // messageInfoArrayCount
                            wapCount.FB(item.AB); // msgSize
                        }
                        else if (YCK.NHB(item.I)) //EMFMessageWayTypeMMS
                        {
                            mmsCount.FB(); // messageInfoArrayCount
                            mmsCount.FB(item.AB); // msgSize
                        }
                    }
                }
                CountMessageWays(entry.Z, emoPointer);
            }
        }

        #endregion

        #region IDataAccessProvider Members

        /// <summary>
        /// OQ and the reserved, transaction-id, handler-address and port-number accessors below
        /// return items that only the constructor touches in this class, so they read as unknown:
        /// count -1, size -1 and CB true.
        /// </summary>
        public SEI OQ
        {
            get { return this.reservedCount1; }
        }

        public SEI KQ
        {
            get { return this.imsiCount; }
        }

        public SEI RQ // MmsCount
        {
            get { return this.mmsCount; }
        }

        public SEI JN // WapCount
        {
            get { return this.wapCount; }
        }

        public SEI PQ
        {
            get { return this.smsCount; }
        }

        public SEI LQ
        {
            get { return this.messageWayStoreCount; }
        }

        public SEI MQ
        {
            get { return this.messageWayCount; }
        }

        /// <summary>
        /// Sum of messageWayStoreCount and messageWayCount as of the last Populate.
        /// </summary>
        public SEI NQ
        {
            get { return this.totalCount; }
        }


        public SEI SQ
        {
            get { return this.reservedCount2; }
        }


        public SEI LD
        {
            get { return this.reservedCount3; }
        }

        public SEI SK
        {
            get { return this.reservedCount5; }
        }

        public SEI NK
        {
            get { return this.reservedCount4; }
        }


        public SEI TQ
        {
            get { return this.reservedCount6; }
        }

        public SEI NHB
        {
            get { return this.nextTransactionId; }
        }

        public SEI VD
        {
            get { return this.mmsNextTransactionId; }
        }

        public SEI MH
        {
            get { return this.wapNextTransactionId; }
        }

        public SEI SS
        {
            get { return this.smsTransactionId; }
        }

        public SEI LX
        {
            get { return this.mmsTransactionId; }
        }

        public SEI FX
        {
            get { return this.wapTransactionId; }
        }


        public SEI RX
        {
            get { return this.bipLastTxId; }
        }

        public SEI OHB
        {
            get { return this.gprsSmsLastTxId; }
        }

        public SEI PHB
        {
            get { return this.lastTxId; }
        }

        public SEI QHB
        {
            get { return this.handlerAddress; }
        }

        public SEI RHB
        {
            get { return this.portNumber; }
        }

        public ZGK SyncState // DataSetState
        {
            get { return this.dataSetState; }
        }

        public int SyncVersion
        {
            get { return this.syncVersion; }
        }

        public AHK CB
        {
            get { return AHK.Changeable; }
        }

        #endregion
    }

    /// <summary>
    /// Counter with a size total; -1 in either value means not yet read, and CB stays true until Z
    /// is first set.
    /// </summary>
    internal class MessageStatItem : SEI // Count, unknown value is -1
    {
        long size = -1;
        int count = -1;
        bool isUnknown = true;

        public MessageStatItem()
        {
        }

        /// <summary>
        /// Creates a known item directly, without the -1 defaults.
        /// </summary>
        public MessageStatItem(int count, long size)
        {
            this.count = count;
            this.size = size;
            isUnknown = false;
        }

        public void FB()
        {
            // On an unknown item the first call moves -1 to 0, so Z must be set to 0 first for a
            // true count; FB() does not clear the unknown flag.
            count++;
        }

        public void FB(long size)
        {
            // Adds to the running size; a negative argument subtracts, which is how Populate
            // resets it.
            this.size += size;
        }

        public int Z
        {
            get { return count; }
            // This setter is the only place that clears isUnknown.
            set { count = value; isUnknown = false; }
        }

        public long I
        {
            get { return size; }
        }

        public bool CB
        {
            get { return isUnknown; }
        }
    }

    internal partial class MessageStorageSpaceInfos : VEI, ISyncVersioned
    {
        #region Private Fields
        private NokiaDevice device;
        private MessageStorageSpaceInfo mmsSpace;
        private MessageStorageSpaceInfo smsSpace;
        private MessageStorageSpaceInfo storeSpace;
        private ZGK dataSetState;
        private int syncVersion;
        #endregion

        #region IDeviceDataSourceContainer Members
        /// <summary>
        /// NHB passes the label strings of the two measured stores to DYJ.I as the names to query;
        /// the third store starts with an empty name.
        /// </summary>
        public MessageStorageSpaceInfos(NokiaDevice device)
        {
            this.device = device;
            this.syncVersion = 0;
            this.smsSpace = new MessageStorageSpaceInfo(PXH.Sms, "快速助理短信大小统计", XEI.All);
            this.mmsSpace = new MessageStorageSpaceInfo(PXH.Mms, "快速助理彩信大小统计", XEI.All);
            this.storeSpace = new MessageStorageSpaceInfo(PXH.Mms, string.Empty, XEI.All);
        }

        public IDeviceTask Z(SyncCompletedHandler completedHandler, object state) // Refresh
        {
            this.dataSetState = ZGK.Active;
            ITK operation = new ITK(new USK(NHB), null, completedHandler, state);
            operation.IB();
            return operation;
        }

        private bool NHB(ITK operation, object state)
        {
            // A new handle provider is resolved on each refresh, and the connection opened here is
            // closed in finally on every path.
            NokiaFileManager emoPointer = ZEK.I(this.device.RC);
            IntPtr originalPointer = emoPointer.OpenFileSystem(); // Connect EMO platform
            try
            {
                int messageTypeCount = DYJ.AB(originalPointer);
                // Both queries reuse the same three locals, and each store is updated only when
                // its call returns zero or more, so a failed query leaves that store with its
                // previous figures.
                long freeMemory = 0;
                long totalSize = 0;
                long dynamicMemorySize = 0;
                // DYJ.I fills the three values by reference for the store named by the label.
                int emoApiResult = DYJ.I(originalPointer, this.smsSpace.FB, ref freeMemory, ref totalSize, ref dynamicMemorySize);
                if (emoApiResult >= 0)
                {
                    // SetSpace clamps total and free to at least 0, e.g. -1 becomes 0, and keeps
                    // the dynamic size as given.
                    this.smsSpace.SetSpace(totalSize, freeMemory, dynamicMemorySize, XEI.All);
                }
                emoApiResult = DYJ.I(originalPointer, this.mmsSpace.FB, ref freeMemory, ref totalSize, ref dynamicMemorySize);
                if (emoApiResult >= 0)
                {
                    this.mmsSpace.SetSpace(totalSize, freeMemory, dynamicMemorySize, XEI.All);
                }

                // Runs after both space queries, while the connection is still open.
                NHB(originalPointer, "Batch");
                // Incremented only when everything above completed without an exception.
                syncVersion++;
                this.dataSetState = ZGK.Complete;
            }
            catch
            {
                // Any exception, including one from NHB, ends the refresh with Error and a false
                // result; stores updated earlier keep their new values.
                this.dataSetState = ZGK.Error;
            }
            finally
            {
                bool disconnectResult = emoPointer.CloseFileSystem(originalPointer); // Disconnect EMF platform
            }

            return this.dataSetState == ZGK.Complete;
        }

        public ZGK SyncState // DataSetState
        {
            get { return this.dataSetState; }
        }

        public int SyncVersion
        {
            get { return this.syncVersion; }
        }

        public AHK CB
        {
            get { return AHK.Changeable; }
        }
        #endregion

        #region Instance Properties
        public WEI DD
        {
            get { return this.smsSpace; }
        }

        public WEI UQ
        {
            get { return this.mmsSpace; }
        }

        public WEI VQ
        {
            get { return this.storeSpace; }
        }
        #endregion

        #region IRefreshableDataSet Members

        /// <summary>
        /// Handlers passed to add are discarded, so subscribing has no effect and nothing raises
        /// the event.
        /// </summary>
        public event EventHandler WQ
        {
            add { }
            remove { }
        }

        #endregion
    }

    /// <summary>
    /// Figures for one store: sizes start at 0 and status at null until SetSpace and SetStatus
    /// write them, while name, type and state come from the constructor.
    /// </summary>
    internal class MessageStorageSpaceInfo : WEI // SpaceInfo
    {
        long size;
        long freeSpace;
        long dynamicSpace; // dynamic Space
        string name;
        string status;
        PXH type;
        XEI state;

        public MessageStorageSpaceInfo()
        {
        }

        internal MessageStorageSpaceInfo(PXH type, string name, XEI state)
        {
            this.type = type;
            this.name = name;
            this.state = state;
        }

        internal void SetSpace(long size, long free, long dynamic, XEI state)
        {
            // Negative totals and free values are stored as 0; the dynamic size is not clamped and
            // may be negative.
            this.size = Math.Max(0, size);
            this.freeSpace = Math.Max(0, free);
            this.dynamicSpace = dynamic;
            this.state = state;
        }

        internal void SetStatus(string status)
        {
            // SetStatus and the internal CB setter write the same field.
            this.status = status;
        }

        public long I // Size
        {
            get { return size; }
        }

        public long Z // FreeSpace
        {
            get { return freeSpace; }
        }

        public long AB // state in MMMemeryDataSet is dynamicMemorySize
        {
            get { return dynamicSpace; }
        }

        public PXH BB
        {
            get { return type; }
        }

        public string FB
        {
            get { return name; }
        }

        public string CB
        {
            get { return status; }
            internal set { status = value; }
        }

        public XEI DB
        {
            get { return state; }
        }
    }
}
