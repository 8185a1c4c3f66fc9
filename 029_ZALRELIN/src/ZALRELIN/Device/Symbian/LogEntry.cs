/*
 * Represents one log: a numeric id, a name array whose first element serves as the remote key, and
 * its own item list, all tied to the LogDataSource that created it. Counts, latest timestamp and
 * parent id are kept on the record and filled in by the populate code in LogEntryList and
 * LogItemList. The contact accessors fill contact data on demand through NHB. LO adds a new item
 * to this entry's list and starts its load.
 */
using System;
using ZALRELIN.Device;

namespace ZALRELIN.Device.Symbian
{
    partial class LogEntry
    {
        private LogDataSource dataSource;
        private LogItemList items;
        private bool isRootDataSet;

        /// <summary>
        /// Used by LogEntryList for entries given a name array and creation time; isRootDataSet
        /// keeps its default of false.
        /// </summary>
        internal LogEntry(LogDataSource parentDataSource, int id, string[] logName, DateTime creationTime)
        {
            dataSource = parentDataSource;
            items = new LogItemList(this);
            BT.I = id;
            BT.fy = logName;
            BT.fw = creationTime;
        }

        internal LogEntry(LogDataSource parentDataSource, int id, string logName) : this(parentDataSource, id, logName, false)
        {
        }

        /// <summary>
        /// The single name becomes a one-element array, so JP returns logName; the root entry built
        /// by LogDataSource passes id 0 and string.Empty.
        /// </summary>
        internal LogEntry(LogDataSource parentDataSource, int id, string logName, bool isRootDataSet)
        {
            dataSource = parentDataSource;
            this.isRootDataSet = isRootDataSet;
            items = new LogItemList(this);
            BT.I = id;
            BT.fy = new string[] { logName };
        }

        #region ILog Members

        public IThreadMessage LO(string itemsId, string newParentID, GEI logType, SyncCompletedHandler completedHandler, out IDeviceTask operation) // GetAssociatedLog
        {
            IDeviceTask _operation = null;
            operation = null;
            // Both ids must be non-empty, or the method returns null with operation null and adds
            // no item.
            if (!string.IsNullOrEmpty(itemsId))
            {
                if (!string.IsNullOrEmpty(newParentID))
                {
                    LogItem le = HBB.I(logType, itemsId, newParentID);
                    // The item is added to this entry's list before its load starts; the task
                    // returned is the one built by LogItem.NHB.
                    _operation = le.NHB(completedHandler, KEK.I);
                    operation = _operation;
                    return le;
                }
            }
            return null;
        }

        #endregion

        #region ILogEntry Members

        public IDeviceTask AB(SyncItemCompletedHandler completedHandler, object state) // BeginGetAssociatedItem
        {
            return null;
        }

        #endregion

        public IDeviceTask Z(SyncCompletedHandler completedHandler, object state) // Refresh
        {
            return null;
        }

        public bool IsRootDataSet
        {
            get { return this.isRootDataSet; }
        }

        internal LogDataSource IGB
        {
            get { return dataSource; }
        }
        
        public bool AQ
        {
            get { return this.BT.fx; }
        }

        public string XC // ContactName
        {
            get 
            {
                // When no contact entries are cached, NHB() runs first. The check is repeated
                // afterwards because fz may still be null or empty, and in that case the name is
                // string.Empty.
                if (BT.fz == null || BT.fz.Length == 0)
                {
                    NHB();
                }
                if (BT.fz != null)
                {
                    if (BT.fz.Length > 0)
                    {
                        return BT.fz[0].Z;
                    }
                }
                return string.Empty;
            }
        }

        public JEI[] CQ // ContactEntries
        {
            get 
            {
                // Same on-demand fill as XC, but the array is returned as is, so callers may
                // receive null or an empty array.
                if (BT.fz == null || BT.fz.Length == 0)
                {
                    NHB();
                }
                return BT.fz;
            }
        }

        public int TB // Id
        {
            get { return BT.I; }
            internal set { BT.I = value; }
        }

        IThreadMessageCollection IMessageThread.HBB // Items
        {
            get { return items; }
        }

        public LogItemList HBB // Items
        {
            get { return this.items; }
        }

        /// <summary>
        /// Number of items whose UP flag is false; each populate recounts it.
        /// </summary>
        public int YP
        {
            get { return BT.AB; }
        }

        /// <summary>
        /// Set by the populate code to the number of items in this entry's list.
        /// </summary>
        public int WP // ItemCount
        {
            get { return BT.Z; }
        }

        public string[] BQ // LogName
        {
            get { return BT.fy; }
        }

        public string JP // RemoteKey
        {
            get 
            {
                // Only the first name counts; an empty array gives string.Empty.
                if (BT.fy.Length > 0)
                {
                    return BT.fy[0];
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Populate copies the newest item's parent id here.
        /// </summary>
        public string ZP
        {
            get { return this.BT.fv; }
            internal set { BT.fv = value; }
        }

        /// <summary>
        /// Populate sets this to the newest item's timestamp; LogEntryList sorts entries on it,
        /// newest first.
        /// </summary>
        public DateTime OP
        {
            get { return BT.fw; }
            internal set { BT.fw = value; }
        }
    }
}
