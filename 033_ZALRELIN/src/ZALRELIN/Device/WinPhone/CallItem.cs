/*
 * Wraps one CalllogRecord as a call-log entry. The time is stored in UTC and the duration in
 * seconds, and both are converted back on read. Id and Read can be edited, and saving is passed to
 * the base object.
 */
using System;
using System.Runtime.CompilerServices;

using ZALRELIN.Device;
using ZALRELIN.Device.WinPhone.Serialization;

namespace ZALRELIN.Device.WinPhone
{
    class CallItem : DeviceObject<CalllogRecord>, ICallItem, IMobileItemSync
    {
        CalllogManager owner;

        public CallItem(CalllogManager owner, CalllogRecord callLog)
        {
            this.owner = owner;
            Record = callLog;
        }

        /// <summary>
        /// New calls are stored marked as read, with the local time turned to UTC and the duration
        /// flattened to seconds, e.g. 1 min 30 s becomes 90.
        /// </summary>
        public CallItem(CalllogManager owner, string number, DateTime time, TimeSpan duration, CallType calltype)
        {
            this.owner = owner;
            Record.Number = number;
            Record.Time = Backup.Util.LocalToUtc(time);
            Record.Duration = duration.TotalSeconds;
            Record.CallType = calltype;
            Record.Read = true;
        }

        public string Number
        {
            get { return Record.Number; }
        }

        public DateTime Time
        {
            // Converts the stored UTC time back to local time; MinValue stays MinValue.
            get { return Backup.Util.UtcToLocal(Record.Time); }
        }

        public TimeSpan Duration
        {
            // Rebuilds the span from stored seconds, so 90 reads back as 1 min 30 s.
            get { return TimeSpan.FromSeconds(Record.Duration); }
        }

        public CallType CallType
        {
            get { return Record.CallType; }
        }

        public int ContactId
        {
            get { return Record.ContactId; }
        }

        public string ContactName
        {
            get { return Record.ContactName; }
        }

        public string Location
        {
            get { return Record.Location; }
        }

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

        public bool Read
        {
            get
            {
                return Record.Read;
            }
            set
            {
                Record.Read = value;
            }
        }

        #region IMobileItemSync Members
        /// <summary>
        /// The sync interface's Save forwards to the Save inherited from the base object with the
        /// same arguments.
        /// </summary>
        IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler completed, object userState)
        {
            return Save(completed, userState);
        }
        #endregion
    }
}
