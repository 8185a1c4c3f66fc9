/*
 * Wraps a TFB reminder record as a task item of a ReminderStore. Each task property reads or
 * writes one field of BT directly, so nothing is kept outside the record. One constructor wraps a
 * record that was loaded. The other builds a new reminder from a title and due time and stamps its
 * added and modified times. ND copies every task property from any value that TLB.I turns into an
 * SCI.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.ComponentModel;

using ZALRELIN.Device;

namespace DORLAVIO.BackupDevice
{
	/// <summary>
	/// object for Reminder
	/// </summary>
	class ReminderEntry : DeviceObject<TFB>, SCI, HHK, IEditableTitle, IRecordTitle, ITimestampedItem, IDeviceItem, IIntIdentifiable, ISyncItem
	{
		#region Fields
		/// <summary>
		/// The owning store; no code here uses it after construction.
		/// </summary>
		private ReminderStore _tasks;
		#endregion
        
        #region Constructors

		/// <summary>
		/// Loaded records go to the base constructor; the Id and times are left as stored.
		/// </summary>
		public ReminderEntry(ReminderStore tasks, TFB item) : base(item)
		{
			_tasks = tasks;
		}

		public ReminderEntry(ReminderStore tasks, string title, DateTime dueTime)
		{
			_tasks = tasks;
			// No id is set here; ReminderEntryList.I assigns one right after construction.
			Title = title;
			RW = dueTime;
			// A single DateTime.Now value fills both times, so a new reminder's added and modified
			// times are equal.
			DateTime created = DateTime.Now;
			SB = created;
			RB = created;
		}

		#endregion

		/// <summary>
		/// Copies every task field from a source that converts to SCI. The title is read through
		/// IEditableTitle because SCI is not used for it here.
		/// </summary>
		public override void ND(object value)
		{
			base.ND(value);
			// When TLB.I returns null, only the base copy takes effect.
			SCI item = TLB.I(value);
			if (item != null)
			{
				this.Title = ((IEditableTitle)item).Title;
				CT = item.CT;
				RB = item.RB;
				SB = item.SB;
				SW = item.SW;
				RW = item.RW;
				WW = item.WW;
				XW = item.XW;
				XT = item.XT;
				YW = item.YW;
				GT = item.GT;
				VT = item.VT;
				TW = item.TW;
				UW = item.UW;
				VW = item.VW;
				ZW = item.ZW;
				AX = item.AX;
			}
		}

		#region ICalendarTask

		/// <summary>
		/// Unlike the playlist entries, the record Id here is already an int, so no cast is needed.
		/// </summary>
		public int TB
		{
			get
			{
				return BT.Id;
			}
			set
			{
				BT.Id = value;
			}
		}

		public string Title
		{
			get
			{
				return BT.Title;
			}
			set
			{
				BT.Title = value;
			}
		}

		public string CT
		{
			get
			{
				return BT.Description;
			}
			set
			{
				BT.Description = value;
			}
		}

		public DateTime RB
		{
			get
			{
				return BT.AddedTime;
			}
			set
			{
				BT.AddedTime = value;
			}
		}

		public DateTime SB
		{
			get
			{
				return BT.ModifiedTime;
			}
			set
			{
				BT.ModifiedTime = value;
			}
		}

		public DateTime RW
		{
			get
			{
				return BT.DueTime;
			}
			set
			{
				BT.DueTime = value;
			}
		}

		public DateTime SW
		{
			get
			{
				return BT.CompletionTime;
			}
			set
			{
				BT.CompletionTime = value;
			}
		}

		public TCI GT
		{
			get
			{
				return BT.Repeat;
			}
			set
			{
				BT.Repeat = value;
			}
		}

		public int TW
		{
			get
			{
				return BT.RepeatInterval;
			}
			set
			{
				BT.RepeatInterval = value;
			}
		}

		public int VT
		{
			get
			{
				return BT.RepeatCount;
			}
			set
			{
				BT.RepeatCount = value;
			}
		}

		public UCI UW
		{
			get
			{
				return BT.RepeatWeekOfMonth;
			}
			set
			{
				BT.RepeatWeekOfMonth = value;
			}
		}

		public DayOfWeek VW
		{
			get
			{
				return BT.RepeatWeekDay;
			}
			set
			{
				BT.RepeatWeekDay = value;
			}
		}

		public VCI WW
		{
			get
			{
				return BT.Priority;
			}
			set
			{
				BT.Priority = value;
			}
		}

		public string XW
		{
			get
			{
				return BT.List;
			}
			set
			{
				BT.List = value;
			}
		}

		/// <summary>
		/// YW maps to locationTitle and XT maps to Location, two different record fields.
		/// </summary>
		public string YW
		{
			get
			{
				return BT.locationTitle;
			}
			set
			{
				BT.locationTitle = value;
			}
		}

		public string XT
		{
			get
			{
				return BT.Location;
			}
			set
			{
				BT.Location = value;
			}
		}

		/// <summary>
		/// Arrays are reference types, so the getter and setter share the array with the caller
		/// instead of copying it.
		/// </summary>
		public int[] ZW
		{
			get
			{
				return BT.RepeatDays;
			}
			set
			{
				BT.RepeatDays = value;
			}
		}

		public DateTime AX
		{
			get
			{
				return BT.EndRepeatTime;
			}
			set
			{
				BT.EndRepeatTime = value;
			}
		}
		#endregion

		/// <summary>
		/// Passes the sync to the inherited AB.
		/// </summary>
		IDeviceTask ISyncItem.AB(SyncItemCompletedHandler complite, object parametr)
		{
			return AB(complite, parametr);
		}
	}
}
