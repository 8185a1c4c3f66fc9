/*
 * Loads the call log of a backup into a read-only list. OnLoad clears the list, then reads the
 * legacy call database and then the newer iOS 8 one, if either file exists. Each row becomes a
 * CallItem with a direction and outcome derived from its flag bits and duration. The adding,
 * finding and saving members throw NotSupportedException. The explicit ICallItemList members pass
 * straight through to the base list.
 */
namespace ZALRELIN.Device.iTunesBackupDevice
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.IO;
    using ITAll;
    using ZALRELIN.Common.Data;
    using ZALRELIN.Device.Backup;
    using ZALRELIN.Device.IOS;
    using ZALRELIN.Device.iTunesBackupDevice.Common;
    using Loger = ZALRELIN.Device.iTunesBackupDevice.Utility.Loger;
    using LogerLevel = ZALRELIN.Device.iTunesBackupDevice.Utility.LogerLevel;
    using ZALRELIN.Serialization;

    /// <summary>
    /// 通话记录列表
    /// </summary>
    internal class CallItemList : ReadSyncDataItemList<CallItem, ICallItem>, ICallItemList
    {
        private CallLogManager owner;

        /// <summary>
        /// Keeps the manager so OnLoad can reach the device and its backup paths.
        /// </summary>
        public CallItemList(CallLogManager owner)
        {
            this.owner = owner;

        }
        #region IMobileListSync 成员

        public MobileSyncMethods SupportSyncMethods
        {
            // Only read support is claimed; both Save overloads throw NotSupportedException.
            get { return MobileSyncMethods.ReadSync; }
        }

        #endregion



        #region ICallItemList成员

        /// <summary>
        /// 新建一个对象
        /// </summary>
        /// <returns></returns>
        public ICallItem Add(string number, DateTime time,
            TimeSpan duration, CallType calltype)
        {
            // Backup call logs cannot take new entries, so adding always fails.
            throw new NotSupportedException();
        }

        /// <summary>
        /// 查找一个对象
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ICallItem Find(int id)
        {
            throw new NotSupportedException();
        }


        #endregion




        /// <summary>
        /// Returns true on success, in music mode, or when only the iOS 8 read fails. It returns
        /// false when neither database file exists or when the legacy read throws.
        /// </summary>
        protected override bool OnLoad(AsyncTask task, object userState)
        {
            try
            {
                // Clearing first means a repeated load replaces the earlier items instead of
                // appending duplicates.
                base.ListClear();
                
                // In music mode the list stays empty and SyncState is not touched.
                if (owner.Device.IsMusicMode)
                {
                    return true;
                }

                ////加载所有通话记录
                string callDBPath = owner.Device.BackupDiretoryInfo.CalllogDBFullPath;
                var ios8DBPath = owner.Device.BackupDiretoryInfo.iOS8CalllogDBFullPath;
                // With neither file present the method returns false and leaves SyncState as it
                // was.
                if (File.Exists(callDBPath) || File.Exists(ios8DBPath))
                {                   
                    if (File.Exists(callDBPath))
                    {
                        SqliteHelper helper = new SqliteHelper(callDBPath);
                        // Rows of the legacy table map onto CallLogNode by column name: rowid,
                        // address, flags, duration and date.
                        IList<CallLogNode> allList = helper.ExecuteDataList<CallLogNode>("select * from call");
                        if (allList != null && allList.Count > 0)
                        {
                            foreach (CallLogNode node in allList)
                            {
                                var tyepVal = CallType.Unknow;
                                // In the legacy table, bit 0 of flags set means incoming. For
                                // example, flags 1 with duration 0 becomes CALLIN_REJECT.
                                if ((node.flags & 1) == 1)
                                {
                                    tyepVal = node.duration != 0 ? CallType.CALLIN_ACCEPTED : CallType.CALLIN_REJECT;
                                }
                                else if ((node.flags & 1) == 0)
                                {
                                    tyepVal = node.duration != 0 ? CallType.CALLOUT_CONNECTED : CallType.CALLOUT_UNCONNECTED;
                                }
                                else
                                {
                                    tyepVal = CallType.Unknow;
                                }
                                // The legacy date is converted with DateTimeFrom1970, and the
                                // duration is taken as seconds.
                                DateTime time = IOSUtils.DateTimeFrom1970(node.date);
                                var dur = TimeSpan.FromSeconds(node.duration);
                                // The row id is not passed on, so each item gets a fresh random id
                                // from the CallItem constructor.
                                CallItem item = new CallItem(owner, node.address, time, dur, tyepVal);
                                this.ListAdd(item);
                            }
                        }
                    }
                    ////ios8 添加db
                    try
                    {
                        // This read has its own try block, so a bad iOS 8 file is only logged. The
                        // legacy items already loaded are kept, and the load still ends as
                        // Success.
                        if (File.Exists(ios8DBPath))
                        {
                            SqliteHelper helper = new SqliteHelper(ios8DBPath);
                            // Column aliases match the CallLogNode property names so
                            // ExecuteDataList can map them. Adding 978307200 seconds to ZDATE lets
                            // DATETIME treat it as a Unix time and render local-time text, which
                            // fills dateText.
                            var query = "select Z_PK as rowid, ZCALLTYPE as flags , ZORIGINATED as originated, DATETIME(ZDATE + 978307200, 'unixepoch', 'localtime') as dateText, ZDURATION as duration, ZADDRESS as address from ZCALLRECORD";
                            IList<CallLogNode> allList = helper.ExecuteDataList<CallLogNode>(query);
                            if (allList != null && allList.Count > 0)
                            {
                                foreach (CallLogNode node in allList)
                                {
                                    var tyepVal = CallType.Unknow;
                                    // Here direction comes from the originated bit, the reverse
                                    // sense of the legacy flags: 0 means incoming and 1 means
                                    // outgoing. For example, originated 1 with duration 0 gives
                                    // CALLOUT_UNCONNECTED.
                                    if ((node.originated & 1) == 0)
                                    {
                                        tyepVal = node.duration != 0 ? CallType.CALLIN_ACCEPTED : CallType.CALLIN_REJECT;
                                    }
                                    else if ((node.originated & 1) == 1)
                                    {
                                        tyepVal = node.duration != 0 ? CallType.CALLOUT_CONNECTED : CallType.CALLOUT_UNCONNECTED;
                                    }
                                    else
                                    {
                                        tyepVal = CallType.Unknow;
                                    }

                                    DateTime time = node.dateText;
                                    var dur = TimeSpan.FromSeconds(node.duration);
                                    CallItem item = new CallItem(owner, node.address, time, dur, tyepVal);
                                    this.ListAdd(item);
                                }
                            }
                        }
                    }
                    catch
                    {
                        Loger.WriteLine("ios 8 db is read error", LogerLevel.Error);
                    }

                    // Success is set only on this path, after at least one database file was
                    // found.
                    SyncState = SyncState.Success;                    
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                // Any exception outside the iOS 8 block marks the data as bad. Items added before
                // the exception stay in the list.
                SyncState = SyncState.DataError;
                return false;
            }
        }

        #region IMobileWriteSync 成员

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region ICallItemList 成员

        /// <summary>
        /// These explicit members hand index access and removal straight to the base list.
        /// </summary>
        ICallItem ICallItemList.this[int index]
        {
            get { return base[index]; }
        }

        void ICallItemList.Clear()
        {
            base.Clear();
        }

        bool ICallItemList.Remove(ICallItem value)
        {
            return base.Remove(value);
        }

        void ICallItemList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }
        #endregion
    }
}
