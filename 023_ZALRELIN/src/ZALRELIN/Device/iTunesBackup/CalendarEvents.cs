/*
 * Holds the in-memory calendar model read from a backup: a list of events, each with its own
 * reminder and attendee lists, plus a background task that fills them from the calendar database.
 * CalendarDBParseTask opens the database for the owner's device version and loads calendars, then
 * events, then reminders. Each stage looks up what the previous stage added through the shared
 * CalendarManager, so the order of the stages cannot change. Objects created in memory get a
 * random int id, while loaded events take the values of their database record. Lookups by id are
 * linear scans that return the first match or null.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using ZALRELIN.Utils;

using ZALRELIN.Device.Base;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.iTunesBackup
{
    internal partial class CalendarEventList : DataItemList<CalendarEvent, ICalendarEvent>, ICalendarEventList
    {
        /// <summary>
        /// Load state of the list. Reset puts it back to NotLoad, and OnSaveItems moves it to
        /// Synced only when a save reports success; on failure the state is left as it was.
        /// </summary>
        private SyncState _syncState;
        /// <summary>
        /// Manager handed to every event created by Add, so new events share it with the loaded
        /// ones.
        /// </summary>
        private CalendarManager _owner;

        internal CalendarEventList(CalendarManager owner)
        {
            _owner = owner;
        }

        #region internal methods
        /// <summary>
        /// 当calendar结构永久性发生更改时执行Reset
        /// </summary>
        internal void Reset()
        {
            // Clearing the items together with the state means the next load starts from an empty
            // list instead of merging into stale events.
            _syncState = SyncState.NotLoad;
            this.ListClear();
        }
        #endregion

        private void OnSaveItems(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == SyncResult.Successed)
            {
                _syncState = SyncState.Synced;
            }
        }

        #region IDataMobileListSync >

        /// <summary>
        /// 支持的同步方法
        /// </summary>
        public MobileSyncMethods SupportSyncMethods
        {
            // Events offer only the covering sync method.
            get { return MobileSyncMethods.Cover; }
        }

        /// <summary>
        /// 同步状态
        /// </summary>
        public SyncState SyncState
        {
            get { return _syncState; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return (MobileSyncSupports)(MobileSyncSupports.Reload | MobileSyncSupports.Save); }
        }

        #endregion

        #region ICalendarEventList >
        /// <summary>
        /// 新建Event
        /// </summary>
        /// <returns>新建的Event</returns>
        public new ICalendarEvent Add()
        {
            // Hides the base Add so callers get a new event already bound to the manager and
            // placed in the list; its Id is random, not taken from the database.
            CalendarEvent evt = new CalendarEvent(_owner);
            base.Add(evt);
            return evt;
        }

        /// <summary>
        /// 根据标识查找记录
        /// </summary>
        /// <param name="id">事件唯一标识</param>
        /// <returns>查找到的记录</returns>
        ICalendarEvent ICalendarEventList.Find(int id)
        {
            // The explicit interface member forwards to the typed Find, so interface callers and
            // internal callers use the same scan.
            return this.Find(id);
        }

        /// <summary>
        /// 根据标识查找记录
        /// </summary>
        /// <param name="id">事件唯一标识</param>
        /// <returns>查找到的记录</returns>
        public new CalendarEvent Find(int id)
        {
            // Scans in list order and returns the first event with a matching Id; it returns null
            // when nothing matches, including on an empty list.
            foreach (CalendarEvent item in this)
            {
                if (item.Id == id)
                    return item;
            }
            return null;
        }

        #endregion ICalendarEventList <

        #region IList<ICalendarEvent> 成员

        void ICalendarEventList.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        ICalendarEvent ICalendarEventList.this[int index]
        {
            get { return this[index]; }
        }
        #endregion

        /// <summary>
        /// Exposes the base list's sync counter through the read-sync interface.
        /// </summary>
        int IMobileReadSync.SyncVersion
        {
            get { return base.SyncVersion; }
        }
    }

    internal partial class CalendarEvent : BaseCalendarEvent<BaseCalendarEventRecord>
        , ICalendarEvent
    {
        private CalendarManager _owner;

        /// <summary>
        /// Both child lists start empty for every event; the loader fills Reminders later by
        /// matching on the event's Id.
        /// </summary>
        private CalendarReminderList _reminders;

        private CalendarAtteneesList _attendees;

        public CalendarEvent(CalendarManager owner)
        {
            _owner = owner;
            _reminders = new CalendarReminderList();
            _attendees = new CalendarAtteneesList();
            // Seeding each Random from a new GUID's hash keeps objects created in quick succession
            // from sharing a time-based seed. Next() gives a value from 0 to int.MaxValue - 1.
            Record.Id = new Random(Guid.NewGuid().GetHashCode()).Next();
        }

        public ICalendarReminderList Reminders
        {
            get { return _reminders; }
        }

        public ICalendarAttendeeList Attendees
        {
            get { return _attendees; }
        }
    }

    internal class CalendarReminderItem : BaseReminderItem<BaseReminderItemRecord>
    , IMobileAssignable
    {
        public CalendarReminderItem(long minutes)
            : base()
        {
            // Uses the same random-id scheme as events. Minutes is stored exactly as passed; the
            // loader flips the sign before calling Add.
            Record.id = new Random(Guid.NewGuid().GetHashCode()).Next();
            Record.minutes = minutes;
        }

        #region IMobileAssignable >
        /// <summary>
        /// 将指定数据对象的属性值赋给本对象的属性值（不含Id标识）
        /// </summary>
        /// <param name="src">指定的数据对象</param>
        public void Assign(object src)
        {
            // Only an ICalendarReminderItem source is copied; any other object, or null, leaves
            // this item unchanged.
            ICalendarReminderItem item = src as ICalendarReminderItem;
            if (item != null)
            {
                this.Minutes = item.Minutes;
            }
        }
        #endregion IMobileAssignable <
    }

    internal class CalendarReminderList : DataItemList<CalendarReminderItem, ICalendarReminderItem>
        , ICalendarReminderList
    {
        public CalendarReminderList()
            : base()
        {
        }

        #region ICalendarReminderList >
        /// <summary>
        /// 新建
        /// </summary>
        /// <returns>新建的数据对象</returns>
        public ICalendarReminderItem Add(long minutes)
        {
            // The constructor gives the item a random id and the minutes value, and the item is
            // then appended.
            CalendarReminderItem item = new CalendarReminderItem(minutes);
            base.Add(item);
            return item;
        }

        /// <summary>
        /// 根据标识查找
        /// </summary>
        /// <param name="id">记录标识</param>
        /// <returns>查找到的数据对象</returns>
        ICalendarReminderItem ICalendarReminderList.Find(int id)
        {
            return this.Find(id);
        }

        /// <summary>
        /// 根据标识查找
        /// </summary>
        /// <param name="id">记录标识</param>
        /// <returns>查找到的数据对象</returns>
        public new CalendarReminderItem Find(int id)
        {
            // Returns the first reminder with a matching Id, or null if there is none.
            foreach (CalendarReminderItem item in this)
            {
                if (item.Id == id)
                    return item;
            }
            return null;
        }
        #endregion

        #region IList<ICalendarReminderItem> 成员

        void ICalendarReminderList.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        ICalendarReminderItem ICalendarReminderList.this[int index]
        {
            get { return this[index]; }
        }

        #endregion
    }

    /// <summary>
    /// Keeps its data in the nested AttendeeRecord. The id is random at creation and read-only
    /// afterwards, while name and email can be changed.
    /// </summary>
    internal class CalendarAttendeeItem : DataItem<CalendarAttendeeItem.AttendeeRecord>
        , ICalendarAttendeeItem
    {
        public CalendarAttendeeItem(string name, string email)
        {
            Record.id = new Random(Guid.NewGuid().GetHashCode()).Next();
            Record.name = name;
            Record.email = email;
        }

        #region ICalendarAttendeeItem >
        /// <summary>
        /// 唯一标识
        /// </summary>
        public int Id
        {
            get { return Record.id; }
        }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return Record.name; }
            set { Record.name = value; }
        }

        /// <summary>
        /// 邮件地址
        /// </summary>
        public string Email
        {
            get { return Record.email; }
            set { Record.email = value; }
        }
        #endregion ICalendarAttendeeItem <

        #region DataRecord >
        /// <summary>
        /// Plain field bag for one attendee, held as the item's Record.
        /// </summary>
        public class AttendeeRecord : DataRecord
        {
            public int id;
            public string name;
            public string email;
            public AttendeeRecord() : base()
            {
            }
        }
        #endregion
    }

    internal class CalendarAtteneesList : DataItemList<CalendarAttendeeItem, ICalendarAttendeeItem>
        , ICalendarAttendeeList
    {
        public CalendarAtteneesList()
            : base()
        {
        }

        #region ICalendarAttendeeList >
        /// <summary>
        /// 新建与会者
        /// </summary>
        /// <param name="name">与会者名称</param>
        /// <param name="email">邮件地址</param>
        /// <returns>新建的数据对象</returns>
        public ICalendarAttendeeItem Add(string name, string email)
        {
            // Add(item) resolves to the base single-item Add, not to this two-argument overload.
            CalendarAttendeeItem item = new CalendarAttendeeItem(name, email);
            Add(item);
            return item;
        }

        /// <summary>
        /// 根据标识查找数据对象
        /// </summary>
        /// <param name="id">与会者唯一标识</param>
        /// <returns>查找到的数据对象</returns>
        ICalendarAttendeeItem ICalendarAttendeeList.Find(int id)
        {
            return Find(id);
        }

        /// <summary>
        /// 根据标识查找数据对象
        /// </summary>
        /// <param name="id">与会者唯一标识</param>
        /// <returns>查找到的数据对象</returns>
        public new CalendarAttendeeItem Find(int id)
        {
            foreach (CalendarAttendeeItem item in this)
            {
                if (item.Id == id)
                    return item;
            }
            return null;
        }
        #endregion

        #region 成员
        void ICalendarAttendeeList.RemoveAt(int index)
        {
            RemoveAt(index);
        }

        ICalendarAttendeeItem ICalendarAttendeeList.this[int index]
        {
            get { return this[index]; }
        }
        #endregion
    }

    /// <summary>
    /// Runs on a background task and fills the manager's calendars, events and reminders from one
    /// database file.
    /// </summary>
    internal class CalendarDBParseTask : AsyncTask
    {
        private CalendarManager _owner;
        private string _dbPath = null;

        public CalendarDBParseTask(CalendarManager owner, string dbPath)
        {
            _owner = owner;
            _dbPath = dbPath;
        }

        protected override bool OnWork(object workUserState)
        {
            return LoadCalendarDBInfo();
        }


        private bool LoadCalendarDBInfo()
        {
            // The database helper is chosen by the device's version. It is disposed after all
            // three stages, even if one of them throws, and an exception then escapes OnWork
            // instead of turning into false.
            using (ICalendarDB dbHelper = new CalendarDB(_owner.Device.Version, _dbPath))
            {
                // The order matters: an event is kept only if its calendar was loaded first, and a
                // reminder attaches only to an event already in the list.
                LoadCalendar(dbHelper);
                LoadEventList(dbHelper);
                LoadReminderList(dbHelper);
            }

            // Every stage returns true, so the task reports success whenever no exception is
            // raised.
            return true;
        }

        private bool LoadCalendar(ICalendarDB dbHelper)
        {
            IList<BaseCalendarRecord> list = dbHelper.GetCalendarList();
            if ((list != null) && (list.Count > 0))
            {
                foreach (BaseCalendarRecord record in list)
                {
                    // A calendar whose id is already present is skipped, so running the task twice
                    // does not duplicate it.
                    ICalendar findCalendar = _owner.Calendars.Find(record.id);
                    if (findCalendar != null)
                        continue;

                    Calendar cal = new Calendar(_owner, record);
                    _owner.Calendars.ListAdd(cal);
                    cal.AcceptChanges();
                }
            }
            return true;
        }

        private bool LoadEventList(ICalendarDB dbHelper)
        {
            IList<BaseCalendarEventRecord> list = dbHelper.GetCalendarEventList();
            if ((list != null) && (list.Count > 0))
            {
                foreach (BaseCalendarEventRecord record in list)
                {
                    int calId = record.CalendarId;
                    // An event whose calendar id is not in the manager's list is dropped without
                    // notice.
                    ICalendar calendar = _owner.Calendars.Find(calId);
                    if (calendar == null)
                    {
                        continue;
                    }
                    //Item ID
                    ICalendarEvent findEvent = _owner.Events.Find(record.Id);
                    // An event whose id is already in the list keeps its current object and
                    // values.
                    if (findEvent != null)
                    {
                        continue;
                    }

                    CalendarEvent evt = new CalendarEvent(_owner);
                    // Replacing Record gives the event the database values, including its Id, in
                    // place of the random id from the constructor. The reminder stage matches on
                    // that Id.
                    evt.Record = record;
                    _owner.Events.Add(evt);
                }
            }
            return true;
        }

        private bool LoadReminderList(ICalendarDB dbHelper)
        {
            IList<BaseReminderItemRecord> list = dbHelper.GetCalendarReminderList();
            if ((list != null) && (list.Count > 0))
            {
                // The whole reminder list is scanned once for each event, so the cost grows with
                // events times reminders.
                foreach (ICalendarEvent evt in _owner.Events)
                {
                    //如列表已加载，跳过
                    if (evt.Reminders != null
                        && evt.Reminders.Count > 0)
                    {
                        continue;
                    }

                    foreach (BaseReminderItemRecord record in list)
                    {
                        // A reminder belongs to an event when its calendarEventId equals the
                        // event's Id.
                        if (record.calendarEventId == evt.Id)
                        {
                            // The stored minutes are negated when added: a record with -15 becomes
                            // a reminder of 15, and one with 30 becomes -30.
                            ICalendarReminderItem item = evt.Reminders.Add(-record.minutes);
                        }
                    }
                }                
            }
            return true;
        }
    }
}
