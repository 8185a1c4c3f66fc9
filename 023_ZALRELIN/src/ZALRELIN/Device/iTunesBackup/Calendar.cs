/*
 * Calendar item read from a backup and owned by a CalendarManager. New items get a random id.
 * Items built from a record swap in that record, id included, right after construction.
 */
using System;
using System.Globalization;
using ZALRELIN.Data;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iTunesBackup
{
	internal class Calendar : BaseCalendar<BaseCalendarRecord>, ICalendar, IMobileAssignable, ICalendarData, IDataItem, IIntIdKeyDataItem, IMobileItemSync
	{
        private CalendarManager owner;

        public Calendar(CalendarManager owner)
            : base()
        {
            this.owner = owner;

            // we assign a random id to a new note now, which seems unneccessary
            // but we don't have a way to discardChange, yet
            //
            this.Record.id = new Random(Guid.NewGuid().GetHashCode()).Next();
        }

        /// <summary>
        /// Chains to the owner-only constructor, so a random id is assigned first and then dropped
        /// when record replaces the default one.
        /// </summary>
        internal Calendar(CalendarManager owner, BaseCalendarRecord record)
            : this(owner)
        {
            this.Record = record;
        }

		public bool IsLocal { get; set; }
		
		/// <summary>
		/// Plain flag set by callers; nothing in this class reads it.
		/// </summary>
		public bool IsReminder {get; set;}
		
		public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
		{
			throw new NotImplementedException();
		}
		
		/// <summary>
		/// Copies only Id and Title, and only when the source is an ICalendar; any other source is
		/// ignored.
		/// </summary>
		public void Assign(object src)
		{
			ICalendar calendar = src as ICalendar;
			
			if (calendar != null)
			{
				base.Id = calendar.Id;
                base.Title = calendar.Title;
			}
		}
	}
}
