/*
 * Stores a device's calendar events as a read-write sync list in one property-list file, read and
 * written through the owner device's FileManager. OnLoad replaces the list contents with
 * CalendarEvent objects built from the file's records, whose constructor also converts their times
 * to local time, and OnSave writes the items' records back. Add() hands out ids above the highest
 * one seen.
 */
using ZALRELIN.Device;
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup
{
    class CalendarEventList : ReadWriteSyncItemList<CalendarEvent, ICalendarEvent>, ICalendarEventList
    {
        private const string CalendarListName = "CalendarEvent.list";
        private ZALRELIN.Device.Backup.CalendarManager owner;
        /// <summary>
        /// Add() and loading raise this to the highest id in use, so new ids follow loaded ones.
        /// </summary>
        private int maxId = 0;

        public CalendarEventList(CalendarManager manager)
            : base()
        {
            owner = manager;
        }

        protected override bool OnSave(AsyncTask task, object userState)
        {
            ZALRELIN.Device.Backup.Serialization.CalendarEventContent content =
                new ZALRELIN.Device.Backup.Serialization.CalendarEventContent();

            content.Events = GetRecords<CalendarEventRecord>();

            bool ret = owner.device.FileManager.SavePList(
                CalendarListName, content);

            // AcceptChanges runs only after a successful write, so pending edits survive a failed
            // save.
            if (ret)
            {
                AcceptChanges();
            }
            return ret;
        }

        protected override bool OnLoad(AsyncTask task, object userState)
        {
            // When LoadPList returns null the list stays empty, and the load still returns true.
            ListClear();

            ZALRELIN.Device.Backup.Serialization.CalendarEventContent content =
                owner.device.FileManager.LoadPList<ZALRELIN.Device.Backup.Serialization.CalendarEventContent>(
                CalendarListName);

            if (content != null)
            {
                foreach (CalendarEventRecord record in content.Events)
                {
                    CalendarEvent calendar = new CalendarEvent(owner, record);
                    ListAdd(calendar);
                    // Each loaded event is marked unchanged, so only edits made after loading
                    // count as changes.
                    calendar.AcceptChanges();
                    if (calendar.Id > maxId)
                    {
                        maxId = calendar.Id;
                    }
                }
            }

            return true;
        }

        public ICalendarEvent Add()
        {
            CalendarEvent item = new CalendarEvent(owner);

            // Pre-increment: with maxId 12 after a load, the new event gets 13 and maxId becomes
            // 13.
            item.Id = ++maxId;

            this.Add(item);
            return item;
        }

        public ICalendarEvent Find(int id)
        {
            foreach (ICalendarEvent c in this)
            {
                if (c.Id == id)
                {
                    return c;
                }
            }
            return null;
        }

        #region ICalendarEventList Members

        void ICalendarEventList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        ICalendarEvent ICalendarEventList.this[int index]
        {
            get { return base[index]; }
        }

        #endregion
    }
}
