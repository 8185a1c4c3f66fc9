/*
 * Builds the grouping of messages by remote key. A populate reads a batch of messages from the
 * device, groups them into LogEntry objects by remote key, and copies each message into its
 * entry's item list. Afterwards each entry's items are sorted by time, its counts and latest
 * timestamp are set, and the entries themselves are ordered newest first. Z starts the work as an
 * operation wrapping the private NHB worker, and SyncState moves from Active to Complete or Error.
 * Lookups by id or name scan the list and return the first match or null.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using ZALRELIN.Device;

namespace ZALRELIN.Device.Symbian
{
    internal class LogEntryList : DataItemList<LogEntry, IMessageThread>, IMessageThreadCollection, ICollection, IEnumerable, ILoadable, IEditable, ISyncVersioned, ICommittable, HWH
    {
        public class LogEntryComparer : IComparer<LogEntry>
        {
            #region IComparer<LogEntry> Members
            public int Compare(LogEntry a, LogEntry b)
            {
                // The arguments are reversed to give a descending order, so a later OP sorts
                // first.
                return b.OP.CompareTo(a.OP);
            }
            #endregion
        }

        private LogDataSource parentProvider;
        /// <summary>
        /// Holds its default value until the first populate; Z sets Active and the worker sets
        /// Complete or Error.
        /// </summary>
        private ZGK dataSetState;

        internal LogEntryList(LogDataSource parentProvider)
        {
            this.parentProvider = parentProvider;
        }

        #region Internal Methods
        /// <summary>
        /// Both overloads append the new entry without checking for an existing entry with the same
        /// id or name.
        /// </summary>
        public IMessageThread I(int type, string[] logName, DateTime creationTime) // AddLogEntry
        {
            LogEntry newEntry = new LogEntry(parentProvider, type, logName, creationTime);
            base.Add(newEntry);
            return newEntry;
        }

        public LogEntry I(int type, string logName) // AddLogEntry
        {
            LogEntry newEntry = new LogEntry(parentProvider, type, logName);
            base.Add(newEntry);
            return newEntry;
        }

        public IDeviceTask Z(SyncCompletedHandler completedHandler, object state) // BeginPopulate
        {
            // State turns Active before the worker runs, so a reader of SyncState sees the
            // populate as under way.
            dataSetState = ZGK.Active;
            ITK operation = new ITK(new USK(NHB), null, completedHandler, state);
            operation.IB();
            return operation;
        }

        private bool NHB(ITK operation, object state)
        {
            base.ListClear();
            // Once constructed, the reader is disposed in the finally block on every path.
            NokiaMessageSDK reader = new NokiaMessageSDK(parentProvider, 0);
            try
            {
                ((NokiaPIMContentSDK)reader).AB = new DBK(operation.JC);
                List<LogItem> list = reader.AB(0, 50);
                ((KTK)operation).JC(50);
                // index counts messages from 1 and also becomes the id of each newly keyed entry,
                // so an entry's id is the position of its first message: keys A, B, A give entries
                // 1 and 2, while keys A, A, B give 1 and 3.
                int index = 1;
                int listCount = list.Count;
                // Maps each remote key to its entry for this pass; keys compare with the default
                // ordinal, case-sensitive comparer.
                Dictionary<string, LogEntry> dbIndex = new Dictionary<string, LogEntry>();
                int progressValue = 0;
                foreach (LogItem le in list)
                {
                    LogEntry logEntry;

                    // here we should take account of null or empty value
                    if (string.IsNullOrEmpty(le.JP))
                    {
                        // All messages without a remote key share the entry with id 0, which is
                        // created with an empty name the first time it is needed.
                        logEntry = OD(0);
                        if (logEntry == null)
                        {
                            logEntry = I(0, string.Empty);
                            logEntry.AU();
                        }
                    }
                    else
                    {
                        if (!dbIndex.TryGetValue(le.JP, out logEntry))
                        {
                            logEntry = new LogEntry(parentProvider, index, le.JP);
                            ListAdd(logEntry);
                            logEntry.AU();
                            dbIndex.Add(le.JP, logEntry);
                        }
                    }

                    LogItem newLe = logEntry.HBB.AddCopy(le);
                    // Progress runs from 51 to 100 across the loop; with 4 messages, integer
                    // division gives 62, 75, 87 and 100. An empty list skips the loop, so there is
                    // no division by zero.
                    int percent = 50 + (index * 50)/listCount;
                    // Only changed percentages are reported, which matters once the list has more
                    // than 50 messages and several of them map to the same value.
                    if (percent != progressValue)
                    {
                        ((KTK)operation).JC(percent);
                        progressValue = percent;
                    }
                    index++;
                }

                foreach (LogEntry existLogEntry in this)
                {
                    LogEntry logEntry = existLogEntry;

                    // Items go oldest first, so the last item is the newest.
                    logEntry.HBB.SortByTimestamp();
                    logEntry.BT.Z = logEntry.HBB.Count;
                    logEntry.XZ();

                    // Messages whose UP flag is false are counted as new; YP exposes the result.
                    int newItemsForSyncCount = 0;
                    foreach (var x in logEntry.HBB)
                    {
                        LogItem item = (LogItem)x;
                        if (item.UP == false)
                            newItemsForSyncCount++;
                    }
                    logEntry.BT.AB = newItemsForSyncCount;

                    // An entry with no items keeps its previous OP and ZP.
                    if (logEntry.HBB.Count > 0)
                    {
                        LogItem item = (LogItem)logEntry.HBB[logEntry.HBB.Count - 1];
                        logEntry.OP = item.OP;
                        logEntry.ZP = item.MP;
                    }
                    // Marks each entry's list Complete even though it was filled here and not
                    // through its own Z.
                    logEntry.HBB.SyncState = ZGK.Complete;
                    logEntry.YZ();
                    logEntry.AU();
                }

                // Sorting runs after every entry has its OP, which puts the entry with the newest
                // message first.
                Sort();
                dataSetState = ZGK.Complete;
            }
            catch
            {
                // Any exception from reading or grouping ends the pass with Error and a false
                // result; entries already added stay in the list.
                dataSetState = ZGK.Error;
            }
            finally
            {
                reader.Dispose();
            }
            return dataSetState == ZGK.Complete;
        }

        private void Sort() // SortLogEntry
        {
            base.ListSort(new LogEntryComparer());
        }
        #endregion

        #region IMessageThreadCollection Members
        IMessageThread IMessageThreadCollection.OD(int id) // GetLogById
        {
            return OD(id);
        }

        /// <summary>
        /// Each call creates and appends a new entry with id type and an empty name.
        /// </summary>
        IMessageThread IMessageThreadCollection.I(int type) // GetLogByType
        {
            return I(type, string.Empty);
        }

        /// <summary>
        /// Linear scan; when ids are duplicated, the first entry in list order wins.
        /// </summary>
        public LogEntry OD(int id) // GetLogById
        {
            foreach (var x in this)
            {
                LogEntry item = (LogEntry)x;
                if (item.TB == id)
                    return item;
            }
            return null;
        }

        IMessageThread IMessageThreadCollection.OD(string[] logName) // GetLogByName
        {
            return OD(logName);
        }

        public LogEntry OD(string[] logName) // GetLogByName
        {
            foreach (var x in this)
            {
                LogEntry item = (LogEntry)x;
                // Whether two name arrays match is decided by CVK.I on the whole arrays.
                if (CVK.I(item.BQ, logName))
                    return item;
            }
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
        }

        public AHK CB // DataChangeType
        {
            get { return AHK.Changeable; }
        }
        #endregion

        #region IMessageThreadCollection Members
        void IMessageThreadCollection.Clear() // Clear()
        {
            base.Clear();
        }

        bool IMessageThreadCollection.RN(IMessageThread item) // Remove
        {
            return base.Remove(item);
        }

        void IMessageThreadCollection.RemoveAt(int index) // RemoveAt
        {
            base.RemoveAt(index);
        }

        IMessageThread IMessageThreadCollection.get_SN(int index) // get_Item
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
