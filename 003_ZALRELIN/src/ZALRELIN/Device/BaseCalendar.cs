/*
 * Calendar wrapper whose properties read and write fields of a record of type T held by the
 * DataItem base, so the wrapper itself stores nothing. BaseCalendarRecord is the minimal record
 * type. Subclasses pick a record derived from it and get these accessors without further code.
 */
namespace ZALRELIN.Device
{
    using System;
    
    public abstract class BaseCalendar<T> : DataItem<T>, ICalendarData, IIntIdKeyDataItem where T : BaseCalendarRecord, new()
    {
        protected BaseCalendar() : base(){}
        
        public string AccountName
        {
            get { return Record.accountName; }
            set { Record.accountName = value; }
        }
        public string AccountType
        {
            get { return Record.accountType; }
            set { Record.accountType = value; }
        }
        
        /// <summary>
        /// Gets or sets calendar title.
        /// </summary>
        public string Title
        {
            get { return Record.title; }
            set { Record.title = value; }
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
    /// Record fields are public and unchecked. syncId has no accessor on BaseCalendar, so code
    /// reaches it through the record.
    /// </summary>
    public class BaseCalendarRecord : DataRecord
    {
        public BaseCalendarRecord()
            : base()
        { }
        public String accountName;
        public String accountType;
        public String title;
        /// <summary>
        /// 与此记录的数据库表匹配的ID值。
        /// </summary>
        public int id;

        /// <summary>
        /// 同步源ID值。(android中，同步的时候赋值之用(Player传输))
        /// </summary>
        public string syncId;
    }
}
