/*
 * Reminder wrapper whose Minutes and Id properties forward to fields of a
 * BaseReminderRecord-derived record held by the DataItem base, with no checks of their own.
 */
namespace ZALRELIN.Device
{
    /// <summary>
    /// 手机端提醒信息。
    /// </summary>
    public abstract class BaseReminder<T> : DataItem<T>, ICalendarReminderItem where T : BaseReminderRecord, new()
    {
        protected BaseReminder() : base() { }
        
        public long Minutes
        {
            get { return Record.minutes; }
            set { Record.minutes = value; }
        }

        #region IIntIdKeyDataItem Members

        public int Id
        {
            get { return Record.id; }
            set { Record.id = value; }
        }

        #endregion
    }
    
    /// <summary>
    /// calendarEventId and SyncId have no wrapper property, so they are reached through the record;
    /// minutes is a long with no range check, and 0 passes through as is.
    /// </summary>
    public class BaseReminderRecord : DataRecord
    {
        public BaseReminderRecord()
            : base()
        { }
        /// <summary>
        /// 与此记录的数据库表匹配的ID值。
        /// </summary>
        public int id;

        /// <summary>
        /// 所属日历事件的ID值。
        /// </summary>
        public int calendarEventId;

        /// <summary>
        /// 提醒事件的时间(s)。(android)
        /// </summary>
        public long minutes;

        /// <summary>
        /// 同步源ID值。(android中，同步的时候赋值之用(Player传输))
        /// </summary>
        public string SyncId;
    }
}
