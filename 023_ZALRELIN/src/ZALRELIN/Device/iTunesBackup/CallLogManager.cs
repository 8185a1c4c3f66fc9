/*
 * Provides read-only call history for a backup-based device. CallLogManager owns one CallItemList.
 * Its OnLoad clears the list and returns early in music mode; otherwise LoadCalllog picks the
 * database path by iOS major version, turns each record into a CallItem and accepts the changes. A
 * failed load or an exception yields false and sets SyncState to Error. Call-in notification
 * handlers are accepted but never stored, the manager reports no call capabilities, and
 * CallItem.Save returns no task.
 */
using System;
using System.Collections.Generic;

using ZALRELIN.Device.Base;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.iTunesBackup
{
    internal partial class CallLogManager : ICallManager
    {
        private iTunesBackupDevice device;

        CallItemList callList;

        public CallLogManager(iTunesBackupDevice device)
        {
            this.device = device;
            this.callList = new CallItemList(this);
        }

        /// <summary>
        /// 通话记录
        /// </summary>
        public ICallItemList CallLog
        {
            get { return callList; }
        }

        /// <summary>
        /// 连接设备对象
        /// </summary>
        public iTunesBackupDevice Device
        {
            get { return device; }
        }

        /// <summary>
        /// The empty accessors discard subscribed handlers, so the event is never raised.
        /// </summary>
        public event CallInEventHandler CallInNotification
        {
            add { }
            remove { }
        }

        /// <summary>
        /// 设备支持的操作
        /// </summary>
        public CallCapacitabilities Capacitabilities
        {
            // Reports no call capabilities for a backup device.
            get { return CallCapacitabilities.None; }
        }
    }

    internal class CallItem : BaseCalllog<BaseCalllogRecord>, ICallItem
    {
        private CallLogManager owner;

        public CallItem(CallLogManager owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// The loader uses this constructor. The record's own id is not passed in, so each call
        /// gets a freshly generated random id.
        /// </summary>
        public CallItem(CallLogManager owner, string number, DateTime time,
            TimeSpan duration, CallType calltype)
        {
            this.owner = owner;
            Record.number = number;
            Record.time = time;
            Record.duration = duration;
            Record.calltype = calltype;
            Record.id = new Random(Guid.NewGuid().GetHashCode()).Next();
        }

        /// <summary>
        /// Returns null rather than a task, so callers must not rely on a task object.
        /// </summary>
        public override IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            return null;
        }
    }

    internal partial class CallItemList : ReadSyncDataItemList<CallItem, ICallItem>, ICallItemList
    {

        CallLogManager owner;

        public CallItemList(CallLogManager owner)
        {
            this.owner = owner;
        }

        #region ICallItemList >
        protected override bool OnLoad(AsyncTask task, object userState)
        {
            try
            {
                // Clearing first keeps a reload from appending a second copy of every call.
                ListClear();

                //连接iPod模式，直接返回
                if (owner.Device.IsMusicMode)
                {
                    // In music mode the list stays empty, the load counts as successful, and
                    // SyncState is not changed.
                    return true;
                }

                bool succeed = LoadCalllog();
                SyncState = succeed ? SyncState.Synced : SyncState.Error;
                return succeed;
            }
            catch
            {
                SyncState = SyncState.Error;
                return false;
            }
        }

        /// <summary>
        /// 加载通话记录
        /// </summary>
        /// <returns>加载是否成功</returns>
        private bool LoadCalllog()
        {
            try
            {
                string dbPath;
                // Example: a device version of 7.1 reads CalllogDBFullPath, while 8.0 or later
                // reads CalllogDBFullPath_iOS8.
                if (owner.Device.Version.Major < 8)
                {
                    dbPath = owner.Device.BackupDiretoryInfo.CalllogDBFullPath;
                }
                else
                {
                    dbPath = owner.Device.BackupDiretoryInfo.CalllogDBFullPath_iOS8;
                }
                using (ICallLogDB database = CallLogDB.GetDB(owner.Device.Version, dbPath))
                {

                    IList<BaseCalllogRecord> records = database.GetItems();
                    // Null records give false, and OnLoad then sets Error. An empty list still
                    // counts as success.
                    if (records != null)
                    {
                        foreach (BaseCalllogRecord record in records)
                        {
                            CallItem callItem = new CallItem(owner, record.number, record.time,
                                record.duration, record.calltype);
                            ListAdd(callItem);
                        }

                        //AcceptChanges不能抛异常
                        AcceptChanges();
                        return true;
                    }
                    else
                        return false;
                }
            }
            catch
            {
                // Any exception from opening or reading the database becomes false. The using
                // block has already disposed the database by then.
                return false;
            }
        }
        #endregion

        #region IDataMobile >

        /// <summary>
        /// 支持的同步方法类型
        /// </summary>
        public MobileSyncMethods SupportSyncMethods
        {
            // Call logs can be covered or cleared as a whole.
            get { return MobileSyncMethods.Cover | MobileSyncMethods.ClearAll; }
        }

        #endregion IDateMobile <

        #region ICallItemList 成员

        bool ICallItemList.Contains(ICallItem value)
        {
            return Contains(value);
        }

        void ICallItemList.Clear()
        {
            Clear();
        }

        bool ICallItemList.Remove(ICallItem value)
        {
            return Remove(value);
        }

        void ICallItemList.RemoveAt(int index)
        {
            RemoveAt(index); 
        }

 	    ICallItem ICallItemList.this[int index]
        {
            get { return this[index]; }
        }

        #endregion
    }
}
