/*
 * Exposes the message logs as a data source with two views, both owned by this object and built in
 * its constructor: a flat root log holding every item, and a list of log entries that each group
 * items by remote key. LO creates an item in the root log and starts loading it. PO reports the
 * item count from whichever view is complete. Subscribers attach to TO, whose add and remove
 * accessors update the shared changed delegate without locks, and NHB invokes that delegate. The
 * begin methods for synchronize, associate and disassociate return null.
 */
using System;
using System.Threading;
using ZALRELIN.Device;

namespace ZALRELIN.Device.Symbian
{
    internal class LogDataSource : WDI, IDeviceModule
    {
        #region Private Fields
        private NokiaDevice device;
        private LogEntryList logSet;
        /// <summary>
        /// Entry with id 0, name string.Empty and the root flag set; because of that flag its item
        /// list fills with every message rather than a filtered subset.
        /// </summary>
        private LogEntry rootLog;
        /// <summary>
        /// Delegate chain behind the TO event; the accessors write it only through
        /// Interlocked.CompareExchange.
        /// </summary>
        private XDI changed;
        #endregion

        #region Constants
        private const CEI DefaultExpectedSyncTime = CEI.Normal;
        #endregion

        #region Construction
        public LogDataSource(NokiaDevice provider)
        {
            this.device = provider; // device
            this.logSet = new LogEntryList(this); // create child log set
            // The entry list and the root entry both keep this source, so their items can reach
            // the device through IGB and PS.
            this.rootLog = new LogEntry(this, 0, string.Empty, true); // create root dataset
        }
        #endregion

        #region IDeviceDataSource Members
        /// <summary>
        /// Same as LogEntry.LO, except the new item goes into the root log.
        /// </summary>
        public IThreadMessage LO(string itemsId, string newParentID, GEI logType, SyncCompletedHandler completedHandler, out IDeviceTask operation)
        {
            IDeviceTask _operation = null;
            operation = null;
            if (!string.IsNullOrEmpty(itemsId))
            {
                if (!string.IsNullOrEmpty(newParentID))
                {
                    LogItem le = rootLog.HBB.I(logType, itemsId, newParentID);
                    // The item is already in the root list when its load starts; the task returned
                    // is the one LogItem.NHB built around its private worker.
                    _operation = le.NHB(completedHandler, KEK.I);
                    operation = _operation;
                    return le;
                }
            }
            return null;
        }

        public IDeviceTask XB(SyncCompletedHandler completedHandler, object state) // BeginSynchronize
        {
            return null;
        }
        #endregion

        #region IDataAssociationBasedDataSource Members
        public IDeviceTask YB(ZALRELIN.Device.Symbian.OBI association, SyncCompletedHandler completedHandler, object state) // BeginAssociate
        {
            return null;
        }

        public IDeviceTask ZB(ZALRELIN.Device.Symbian.OBI association, SyncCompletedHandler completedHandler, object state) // BeginDisassociate()
        {
            return null;
        }
        #endregion

        #region Internal Methods
        private void NHB(MessageEventArgs args)
        {
            // Copying the field to a local first means a handler removed on another thread after
            // the null check cannot turn the call into a null invocation.
            XDI handler = this.changed;
            if ((XDI)null != handler)
            {
                handler(this, args);
            }
        }
        #endregion

        #region WDI Members
        public int PO // CurrentItemCount
        {
            get
            {
                // A root list that has finished loading already holds every item, so its count is
                // used as is; otherwise the per-entry counts are summed, e.g. entries with 3 and 5
                // items give 8.
                if (this.rootLog.HBB.SyncState == ZGK.Complete)
                    return this.rootLog.HBB.Count;

                int result = 0;
                foreach (var existLogEntry in this.logSet)
                {
                    LogEntry logEntry = (LogEntry)existLogEntry;
                    result += logEntry.HBB.Count;
                }
                return result;
            }
        }

        public NokiaDevice PS
        {
            get { return this.device; }
        }

        public IMessageThreadCollection DBB
        {
            get
            {
                return this.logSet;
            }
        }

        IMessageThreadCollection WDI.DBB
        {
            get { return this.logSet; }
        }

        IThreadMessageCollection WDI.EBB
        {
            get { return this.rootLog.HBB; }
        }

        public LogItemList EBB
        {
            get { return this.rootLog.HBB; }
        }

        public CEI IC // ExpectedSyncTime
        {
            get { return DefaultExpectedSyncTime; }
        }

        public event XDI TO
        {
            add
            {
                XDI v;
                XDI rhs = this.changed;
                do
                {
                    v = rhs;
                    // Retries until CompareExchange finds the field unchanged since it was read,
                    // so a concurrent add or remove is not lost; the loop ends when the returned
                    // value equals the one the combine was based on.
                    rhs = Interlocked.CompareExchange<XDI>(ref this.changed, (XDI)Delegate.Combine(v, value), rhs);
                } while (v != rhs);
            }
            remove
            {
                XDI previous;
                XDI rhs = this.changed;
                do
                {
                    previous = rhs;
                    // Same retry loop as add; Delegate.Remove with a handler not in the chain
                    // leaves the chain unchanged.
                    rhs = Interlocked.CompareExchange<XDI>(ref this.changed, (XDI)Delegate.Remove(previous, value), rhs);
                } while (previous != rhs);
            }
        }
        #endregion
    }
}
