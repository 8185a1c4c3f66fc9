/*
 * Stores the device's calendars as a read-write sync list in a single property-list file. Loading
 * wraps each CalendarRecord in a Calendar and marks it unchanged; saving writes the records back
 * through the owner device's FileManager and accepts changes only on success.
 */
using ZALRELIN.Device;
using ZALRELIN.Device.Backup.Serialization;






namespace ZALRELIN.Device.Backup
{
    class CalendarList : ReadWriteSyncItemList<Calendar, ICalendar>, ICalendarList
    {
        private const string CalendarListName = "Calendar.list";
        private ZALRELIN.Device.Backup.CalendarManager owner;
        /// <summary>
        /// Add() and loaded items raise this, so new ids follow the highest id in use.
        /// </summary>
        private int maxId = 0;

        public CalendarList(CalendarManager manager)
            : base()
        {
            owner = manager;
        }

        protected override bool OnSave(AsyncTask task, object userState)
        {
            ZALRELIN.Device.Backup.Serialization.CalendarContent content =
                new ZALRELIN.Device.Backup.Serialization.CalendarContent();

            content.Calendars = GetRecords<CalendarRecord>();

            bool ret = owner.device.FileManager.SavePList(
                CalendarListName, content);

            if (ret)
            {
                AcceptChanges();
            }
            return ret;
        }

        protected override bool OnLoad(AsyncTask task, object userState)
        {
            ListClear();

            ZALRELIN.Device.Backup.Serialization.CalendarContent content =
                owner.device.FileManager.LoadPList<ZALRELIN.Device.Backup.Serialization.CalendarContent>(
                CalendarListName);

            if (content != null)
            {
                foreach (CalendarRecord record in content.Calendars)
                {
                    Calendar calendar = new Calendar(owner, record);
                    // maxId is raised before the item is added, so loaded ids 1, 5, 3 leave it at
                    // 5. ListClear does not reset it, so reloading never lowers it.
                    if (calendar.Id > maxId)
                    {
                        maxId = calendar.Id;
                    }
                    ListAdd(calendar);
                    calendar.AcceptChanges();
                }
            }

            return true;
        }

        /// <summary>
        /// Takes the next id from maxId before adding, so a calendar created right after a load
        /// whose highest id is 5 gets 6.
        /// </summary>
        public ICalendar Add()
        {
            Calendar item = new Calendar(owner);

            item.Id = ++maxId;

            this.Add(item);
            return item;
        }

        /// <summary>
        /// Linear scan; returns null when no calendar has the id.
        /// </summary>
        public ICalendar Find(int id)
        {
            foreach (ICalendar c in this)
            {
                if (c.Id == id)
                {
                    return c;
                }
            }
            return null;
        }

        #region ICalendarList Members

        /// <summary>
        /// Explicit interface members forward to the base list, so ICalendarList callers get the
        /// same removal and indexing.
        /// </summary>
        void ICalendarList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        ICalendar ICalendarList.this[int index]
        {
            get { return base[index]; }
        }

        #endregion
    }
}
