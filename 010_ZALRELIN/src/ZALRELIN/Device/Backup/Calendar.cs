/*
 * Wraps a CalendarRecord as an ICalendar, reading and writing each property straight through the
 * Record held by the DeviceObject base; Title maps to the record's Name field. Assign copies
 * another ICalendar's id, title and account fields after the base copy, and the explicit
 * IMobileItemSync.Save forwards to the inherited Save.
 */
using ZALRELIN.Device;
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup
{
    class Calendar : DeviceObject<CalendarRecord>, ICalendar, IMobileItemSync
    {
        private CalendarManager owner;

        public Calendar(CalendarManager owner, CalendarRecord record)
        {
            this.owner = owner;
            this.Record = record;
        }
        public Calendar(CalendarManager owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Fields are copied only when src is an ICalendar; Title is set through its property, so
        /// the value lands in Record.Name.
        /// </summary>
        public override void Assign(object src)
        {
            base.Assign(src);

            ICalendar c = src as ICalendar;
            if (c != null)
            {
                this.Id = c.Id;
                this.Title = c.Title;
                this.AccountName = c.AccountName;
                this.AccountType = c.AccountType;
            }
        }

        public string AccountName
        {
            get { return Record.AccountName; }
            set { Record.AccountName = value; }
        }

        public string AccountType
        {
            get { return Record.AccountType; }
            set { Record.AccountType = value; }
        }

        public string Title
        {
            get { return Record.Name; }
            set { Record.Name = value; }
        }

        #region IIntIdKeyDataItem Members

        public int Id
        {
            get
            {
                return Record.Id;
            }
            set
            {
                Record.Id = value;
            }
        }

        #endregion


        #region IMobileItemSync Members
        
        /// <summary>
        /// Lets sync code save a single calendar through the same Save the base class provides.
        /// </summary>
        IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler completed, object userState)
        {
            return this.Save(completed, userState);
        }

        #endregion

    }
}
