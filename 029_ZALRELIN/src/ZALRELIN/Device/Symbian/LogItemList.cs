/*
 * Holds and loads the items of one log entry. Z starts an operation whose worker chooses a
 * strategy by owner: the root entry keeps every message read from the device, while any other
 * entry keeps only messages whose remote key matches its own, or keyless messages when its id is
 * 0. Every stored item is a fresh copy made by AddCopy, which gives it a new id and a status and
 * ties it to this list's owner. The per-entry path also writes the owner's total and new-item
 * counts, and SyncState reports Active, Complete or Error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZALRELIN.Device;

namespace ZALRELIN.Device.Symbian
{
    internal class LogItemList : DataItemList<LogItem, IThreadMessage>, IThreadMessageCollection, ICollection, IEnumerable, ILoadable, IEditable, ISyncVersioned, ICommittable, HWH
    {
        public class LogItemComparer : IComparer<LogItem>
        {
            public int Compare(LogItem a, LogItem b)
            {
                // Sorts ascending by OP, so the oldest item comes first and the newest is last.
                return a.OP.CompareTo(b.OP);
            }
        }

        private LogEntry parentLog;
        /// <summary>
        /// LogEntryList also sets this through the internal setter when it marks a list Complete
        /// after filling it.
        /// </summary>
        private ZGK dataSetState;

        internal LogItemList(LogEntry parentLog)
        {
            this.parentLog = parentLog;
        }

        #region Internal Methods
        IThreadMessage IThreadMessageCollection.I(GEI logType, string remoteKey, string parentId)
        {
            return I(logType, remoteKey, parentId);
        }

        /// <summary>
        /// A new item starts as UnRead and stamped with the current local time; AddCopy then
        /// overwrites both when it copies a message.
        /// </summary>
        public LogItem I(GEI logType, string remoteKey, string parentId) // AddItem
        {
            // The constructor has already assigned a random id and taken the owner's TB as SP; all
            // fields are set before Add, so the item enters the list complete.
            LogItem newItem = new LogItem(parentLog);
            newItem.NP = logType;
            newItem.JP = remoteKey;
            newItem.MP = parentId;
            newItem.OP = DateTime.Now;
            newItem.PP = KEI.UnRead;
            Add(newItem);
            return newItem;
        }

        /// <summary>
        /// Copies a message read from the device into this list. The status is taken from the raw
        /// HV value through LogItem.GetMessageStatus, and the owner is set to this list's parent log.
        /// </summary>
        internal LogItem AddCopy(LogItem source)
        {
            LogItem newItem = I(source.NP, source.JP, source.MP);
            newItem.UP = source.UP;
            // For example, a source whose HV is 5 gets Sent.
            newItem.PP = LogItem.GetMessageStatus(source.HV);
            // Overwrites the DateTime.Now stamp from I, so sorting by OP uses the message's own
            // time.
            newItem.OP = source.OP;
            // SP has no setter, so the record field is written directly; this repeats the value
            // the constructor took from the owner.
            newItem.BT.fo = parentLog.TB;
            newItem.AU();
            return newItem;
        }

        internal void SortByTimestamp()
        {
            base.ListSort(new LogItemComparer());
        }

        /// <summary>
        /// Linear scan that returns the first item with a matching TB, or null when none matches.
        /// </summary>
        public IThreadMessage OD(int id) // GetItemById
        {
            foreach (var x in this)
            {
                LogItem item = (LogItem)x;
                if (item.TB == id)
                    return item;
            }
            return null;
        }

        IThreadMessage IThreadMessageCollection.OD(int id)
        {
            return OD(id);
        }

        public IDeviceTask Z(SyncCompletedHandler completedHandler, object state) // BeginPopulate
        {
            // State stays Active until the worker finishes with Complete or Error.
            dataSetState = ZGK.Active;
            ITK operation = new ITK(new USK(NHB), null, completedHandler, state);
            operation.IB();
            return operation;
        }

        private bool NHB(ITK operation, object state)
        {
            // Only the root entry, which LogDataSource builds with the flag set, takes the
            // unfiltered path.
            if (parentLog.IsRootDataSet)
                return PopulateAll(operation, state);
            return PopulateForLog(operation, state);
        }

        internal bool PopulateAll(ITK operation, object state)
        {
            // ListClear runs before reading, so a repeated populate starts over instead of
            // appending.
            base.ListClear();
            NokiaMessageSDK reader = null;
            try
            {
                reader = new NokiaMessageSDK(parentLog.IGB, 0);
                ((NokiaPIMContentSDK)reader).AB = new DBK(operation.JC);
                List<LogItem> firstList = reader.AB(0, 25);
                reader.AB(GEI.Chat);
                // The list returned by this call is the one copied into the items.
                List<LogItem> list = reader.AB(25, 50);
                ((KTK)operation).JC(50);

                int index = 1;
                int listCount = list.Count;
                int progressValue = 0;
                foreach (LogItem le in list)
                {
                    AddCopy(le);

                    // Same 51-to-100 scale as LogEntryList: with 2 messages it reports 75 and then
                    // 100, and an empty list means no division.
                    int percent = 50 + (index * 50) / listCount;
                    if (percent != progressValue)
                    {
                        ((KTK)operation).JC(percent);
                        progressValue = percent;
                    }
                    index++;
                }
                dataSetState = ZGK.Complete;
            }
            catch
            {
                // Any exception ends the pass with Error and a false result; items copied so far
                // stay in the list.
                dataSetState = ZGK.Error;
            }
            finally
            {
                // The reader is built inside the try here, so it may still be null when disposal
                // is reached.
                if (reader != null)
                    reader.Dispose();
            }
            return dataSetState == ZGK.Complete;
        }

        internal bool PopulateForLog(ITK operation, object state)
        {
            base.ListClear();
            NokiaMessageSDK reader = null;
            try
            {
                reader = new NokiaMessageSDK(parentLog.IGB, 0);
                ((NokiaPIMContentSDK)reader).AB = new DBK(operation.JC);
                List<LogItem> firstList = reader.AB(0, 25);
                reader.AB(GEI.Chat);
                List<LogItem> list = reader.AB(25, 50);
                ((KTK)operation).JC(50);

                int index = 1;
                int listCount = list.Count;
                int progressValue = 0;
                foreach (LogItem le in list)
                {
                    // Keyless messages belong only to the entry with id 0; every other entry skips
                    // them.
                    if (string.IsNullOrEmpty(le.JP))
                    {
                        if (parentLog.TB == 0)
                        {
                            LogItem newLe = AddCopy(le);
                        }
                    }
                    else if (string.Equals(le.JP, parentLog.JP, StringComparison.CurrentCultureIgnoreCase))
                    {
                        // A keyed message is kept when its key equals the owner's JP, ignoring
                        // case under current-culture rules.
                        AddCopy(le);
                    }

                    int percent = 50 + (index * 50) / listCount;
                    if (percent != progressValue)
                    {
                        ((KTK)operation).JC(percent);
                        progressValue = percent;
                    }
                    index++;
                }

                // The owner's record fields are written between XZ and YZ, in the same order
                // LogEntryList uses.
                parentLog.XZ();
                // BT.Z is set to this list's count. BT.AB is recounted from zero on each
                // populate.
                parentLog.BT.Z = base.Count;
                parentLog.BT.AB = 0;
                // For example, 5 kept items with UP true on 2 of them leave BT.Z at 5 and BT.AB at
                // 3.
                foreach (var x in this)
                {
                    LogItem item = (LogItem)x;
                    if (!item.UP)
                        parentLog.BT.AB++;
                }
                parentLog.YZ();
                parentLog.AU();
                dataSetState = ZGK.Complete;
            }
            catch
            {
                dataSetState = ZGK.Error;
            }
            finally
            {
                if (reader != null)
                    reader.Dispose();
            }
            return dataSetState == ZGK.Complete;
        }

        /// <summary>
        /// Both save overloads return null instead of a task and never call the handlers they
        /// receive.
        /// </summary>
        public IDeviceTask AB(SyncCompletedHandler completedHandler, object state) // BeginSave
        {
            return null;
        }

        public IDeviceTask AB(SyncCompletedHandler completedHandler, SyncItemCompletedHandler itemCompletedHandler, object state) // BeginSaveAndNotify
        {
            return null;
        }
        #endregion

        #region IDataSet Members
        public DHK BB // LogType
        {
            get { return DHK.Synchronous; }
        }

        public ZGK SyncState // DataSetState
        {
            get { return dataSetState; }
            internal set { dataSetState = value; }
        }

        public AHK CB // DataChangeType
        {
            get { return AHK.Changeable; }
        }
        #endregion

        #region IThreadMessageCollection Members
        void IThreadMessageCollection.Clear()
        {
            base.Clear();
        }

        bool IThreadMessageCollection.RN(IThreadMessage item) // Remove
        {
            return base.Remove(item);
        }

        void IThreadMessageCollection.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IThreadMessage IThreadMessageCollection.get_SN(int index) // get_Item
        {
            return base[index];
        }
        #endregion

        #region ISyncVersioned Members
        int ISyncVersioned.SyncVersion
        {
            get { return base.SyncVersion; }
        }
        #endregion
    }
}
