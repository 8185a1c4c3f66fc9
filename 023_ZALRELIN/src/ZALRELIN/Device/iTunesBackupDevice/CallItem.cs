/*
 * Wraps one call-log entry as an item whose values all live in a nested CallRecord. The record is
 * filled in one of two ways: by the five-argument constructor, which draws a random id, or by
 * FromNode, which copies a CallLogNode row and takes the row id. Every public property reads
 * straight from that record. Location and Read return fixed values, and Save returns no task.
 */
namespace ZALRELIN.Device.iTunesBackupDevice
{
    using System;
    using ZALRELIN.Device.IOS;
    using ZALRELIN.Device.iTunesBackupDevice.Common;

    /// <summary>
    /// 通话记录数据项
    /// </summary>
    internal class CallItem : DataItem<CallItem.CallRecord>,ICallItem
    {
        #region 成员变量
        /// <summary>
        /// 所属管理器
        /// </summary>
        private CallLogManager owner;

        /// <summary>
        /// Id生成器
        /// </summary>
        private static readonly Random idRandom = new Random();
        #endregion

        #region 构造方法

        /// <summary>
        /// Leaves Record untouched, so the fields stay at their defaults until FromNode or the
        /// setters fill them.
        /// </summary>
        public CallItem(CallLogManager owner)
        {
            this.owner = owner;
        }

        public CallItem(CallLogManager owner, string number, DateTime time,
            TimeSpan duration, CallType calltype)
        {
            this.owner = owner;

            this.Record.number = number;
            this.Record.time = time;
            this.Record.duration = duration;
            this.Record.calltype = calltype;
            // Random is not thread-safe, so constructors running at the same time take turns on
            // this one static instance; Next gives a non-negative int that becomes the record id.
            lock (idRandom)
            {
                this.Record.id = idRandom.Next();
            }
        }

        #endregion

        #region 接口实现

        /// <summary>
        /// 记录Id
        /// </summary>
        public int Id
        {
            get { return Record.id; }
            set { Record.id = value; }
        }

        /// <summary>
        /// The backup's call tables keep no place of the call.
        /// </summary>
        public string Location
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// The backup's call tables keep no unread mark, so every call counts as seen.
        /// </summary>
        public bool Read
        {
            get { return true; }
        }

        /// <summary>
        /// 电话号码
        /// </summary>
        public string Number
        {
            get { return Record.number; }
        }

        /// <summary>
        /// 通话时间
        /// </summary>
        public DateTime Time
        {
            get { return Record.time; }
        }

        /// <summary>
        /// 持续时间
        /// </summary>
        public TimeSpan Duration
        {
            get { return Record.duration; }
        }

        /// <summary>
        /// 通话类型
        /// </summary>
        public CallType CallType
        {
            get { return Record.calltype; }
        }

        /// <summary>
        /// 联系人Id
        /// </summary>
        public int ContactId
        {
            get { return Record.contactid; }
        }

        /// <summary>
        /// 联系人姓名
        /// </summary>
        public string ContactName
        {
            get { return Record.name; }
        }

        /// <summary>
        /// 保存通话记录
        /// </summary>
        /// <param name="completed">回调</param>
        /// <param name="userState">自定义对象</param>
        /// <returns></returns>
        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            // Callers get null rather than a task, so they cannot wait on or cancel a save through
            // this item.
            return null;
        }
        #endregion
        /// <summary>
        /// Holds the raw values of one call; the CallItem properties expose these fields read-only,
        /// except for id.
        /// </summary>
        internal class CallRecord : DataRecord
        {
            public int id;
            /// <summary>
            /// 拨号放个号码
            /// </summary>
            public string number;
            /// <summary>
            /// 内部联系人的名字
            /// </summary>
            public string name;
            /// <summary>
            /// 通话时间
            /// </summary>
            public DateTime time;
            /// <summary>
            /// 持续时间
            /// </summary>
            public TimeSpan duration;
            /// <summary>
            /// 通话类型
            /// </summary>
            public CallType calltype;
            public int contactid;

            public CallRecord()
            {
            }

            public void FromNode(CallLogNode node)
            {
                id = node.rowid;
                number = node.address;
                // The row's date value is turned into a DateTime by IOSUtils, and the duration is
                // read as a count of milliseconds.
                time = IOSUtils.AutoUTCToDateTime(node.date);
                duration = TimeSpan.FromMilliseconds(node.duration);

                // Bit 0 of flags gives the direction: set means incoming, clear means outgoing. A
                // non-zero duration then picks answered or connected. For example, flags 5 with
                // duration 0 gives CALLIN_REJECT, and flags 4 with duration 30 gives
                // CALLOUT_CONNECTED.
                if ((node.flags & 1) == 1)
                {
                    calltype = node.duration != 0 ? CallType.CALLIN_ACCEPTED : CallType.CALLIN_REJECT;
                }
                else if ((node.flags & 1) == 0)
                {
                    calltype = node.duration != 0 ? CallType.CALLOUT_CONNECTED : CallType.CALLOUT_UNCONNECTED;
                }
                else
                {
                    calltype = CallType.Unknow;
                }
            }
        }
    }
}
