/*
 * Wraps one call log record as a call item. A record loaded from the backup is kept as given; a
 * new call is written field by field, with its time stored in UTC, its duration in seconds and
 * Read set. Getters turn the stored UTC time back into local time and the seconds back into a
 * TimeSpan. The IMobileItemSync Save forwards to the Save this class inherits.
 */
using System;
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.BlackBerry.Serialization;

namespace ZALRELIN.Device.BlackBerry
{
    class CallItem : DeviceObject<CalllogRecord>, ICallItem, IMobileItemSync
    {
        CalllogManager owner;

        public CallItem(CalllogManager owner, CalllogRecord callLog)
        {
            this.owner = owner;
            this.Record = callLog;
        }

        public CallItem(CalllogManager owner, string number, DateTime time, TimeSpan duration, CallType calltype)
        {
            this.owner = owner;
            this.Record.Number = number;
            // Stored as UTC: a local 10:00 on a machine at UTC+8 is saved as 02:00, and
            // DateTime.MinValue stays MinValue.
            this.Record.Time = Util.LocalToUtc(time);
            // TotalSeconds keeps fractions, so a duration of 1 minute 30.5 seconds is stored as
            // 90.5.
            this.Record.Duration = duration.TotalSeconds;
            this.Record.CallType = calltype;
            // A call added here starts out read.
            this.Record.Read = true;
        }

        #region ICallItem 成员

        public string Number
        {
            get { return Record.Number; }
        }

        public DateTime Time
        {
            get { return Util.UtcToLocal(this.Record.Time); }
        }

        public TimeSpan Duration
        {
            get { return TimeSpan.FromSeconds(this.Record.Duration); }
        }

        public CallType CallType
        {
            get { return this.Record.CallType; }
        }

        public int ContactId
        {
            get { return this.Record.ContactId; }
        }

        public string ContactName
        {
            get { return this.Record.ContactName; }
        }

        /// <summary>
        /// Records carry no location, so this is always empty.
        /// </summary>
        public string Location
        {
            get { return string.Empty; }
        }

        public int Id
        {
            get
            {
                return this.Record.Id;
            }
            set
            {
                this.Record.Id = value;
            }
        }

        public bool Read
        {
            get { return Record.Read; }
            set { Record.Read = value; }
        }


        #endregion

        #region IMobileItemSync 成员

        IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler completed, object userState)
        {
            return this.Save(completed, userState);
        }

        #endregion
    }
}
