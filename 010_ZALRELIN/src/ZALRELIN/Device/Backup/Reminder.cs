/*
 * Wraps one stored ReminderRecord so that every reminder property reads and writes straight
 * through to the Record held by the DeviceObject base. One constructor adopts a record loaded from
 * the device. The other builds a new reminder from a title and due time, and RemindersList.Add
 * then gives it an Id. Assign copies all reminder fields from any IReminder after the base copy.
 * The sync interface's Save is forwarded to the inherited Save.
 */
namespace ZALRELIN.Device.Backup
{
	using System;
	using Backup.Serialization;
	
	internal class Reminder : DeviceObject<ReminderRecord>, IReminder, IMobileItemSync
	{
		ReminderManager	owner;
		
		public Reminder(ReminderManager owner, ReminderRecord record)
		{
			this.owner	= owner;
			this.Record	= record;
		}
		
		/// <summary>
		/// Used by RemindersList.Add, which sets Id only after this constructor returns.
		/// </summary>
		public Reminder(ReminderManager owner, string title, DateTime dueTime)
		{
			this.owner 		= owner;
			this.Title 		= title;
			this.DueTime 	= dueTime;
			// The clock is read once, so CreationTime and ModifiedTime come out equal instead of
			// differing by the gap between two calls.
			DateTime now	= DateTime.Now;
			this.ModifiedTime	= now;
			this.CreationTime	= now;
		}
		
		/// <summary>
		/// The base state is copied first. When src implements IReminder, every reminder field
		/// follows; any other src gets only the base copy. Id is not among the copied fields, so
		/// the target keeps its own Id. RepeatDays is assigned by reference, so afterwards both
		/// objects share one array.
		/// </summary>
		public override void Assign(object src)
		{
			base.Assign(src);
			
			IReminder src2 = src as IReminder;
			
			if (src2 != null) {
				Title				= src2.Title;
				Description			= src2.Description;
				CreationTime 		= src2.CreationTime;
				ModifiedTime		= src2.ModifiedTime;
				DueTime				= src2.DueTime;
				Priority			= src2.Priority;
				List				= src2.List;
				Location			= src2.Location;
				LocationTitle		= src2.LocationTitle;
				Repeat 				= src2.Repeat;
				RepeatCount 		= src2.RepeatCount;
				RepeatInterval 		= src2.RepeatInterval;
				RepeatWeekOfMonth 	= src2.RepeatWeekOfMonth;
				RepeatWeekDay 		= src2.RepeatWeekDay;
				RepeatDays 			= src2.RepeatDays;
				EndRepeatTime 		= src2.EndRepeatTime;
			}
		}
		
		#region IIntIdKeyDataItem
		
		public int Id {
			get { return Record.Id; }
			
			set { Record.Id = value; }
		}
		
		#endregion
		
		#region IReminder

		public string Title {
			get { return Record.Title; }
			
			set { Record.Title = value; }
		}
		
		public string Description {
			get { return Record.Description; }
			
			set { Record.Description = value; }
		}

		public DateTime CreationTime {
			get { return Record.CreationTime; }
			
			set { Record.CreationTime = value; }
		}

		public DateTime ModifiedTime {
			get { return Record.ModifiedTime; }
			
			set { Record.ModifiedTime = value; }
		}

		public DateTime DueTime {
			get { return Record.DueTime; }
			
			set { Record.DueTime = value; }
		}

		public ReminderRepeatType Repeat {
			get { return Record.Repeat; }
			
			set { Record.Repeat = value; }
		}

		public int RepeatInterval {
			get { return Record.RepeatInterval; }
			
			set { Record.RepeatInterval = value; }
		}

		public int RepeatCount {
			get { return Record.RepeatCount; }
			
			set { Record.RepeatCount = value; }
		}

		public ReminderRepeatWeekOfMonth RepeatWeekOfMonth {
			get { return Record.RepeatWeekOfMonth; }
			
			set { Record.RepeatWeekOfMonth = value; }
		}

		public DayOfWeek RepeatWeekDay {
			get { return Record.RepeatWeekDay; }
			
			set { Record.RepeatWeekDay = value; }
		}
		
		public ReminderPriorityLevel Priority {
			get { return Record.Priority; }
			
			set { Record.Priority = value; }
		}
		
		public string List {
			get { return Record.List; }
			
			set { Record.List = value; }
		}
		
		/// <summary>
		/// Backed by the record's lowercase locationTitle member, unlike the other properties.
		/// </summary>
		public string LocationTitle {
			get { return Record.locationTitle; }
			
			set { Record.locationTitle = value; }
		}
		
		public string Location {
			get { return Record.Location; }
			
			set { Record.Location = value; }
		}
		
		/// <summary>
		/// Returns the record's own array, so changing its elements changes the record without
		/// going through the setter.
		/// </summary>
		public int[] RepeatDays {
			get { return Record.RepeatDays; }
			
			set { Record.RepeatDays = value; }
		}
		
		public DateTime EndRepeatTime {
			get { return Record.EndRepeatTime; }
			
			set { Record.EndRepeatTime = value; }
		}
		
		/// <summary>
		/// Explicit interface member that hands the same arguments to the Save inherited from the
		/// base.
		/// </summary>
		IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler completed, object userState)
		{
			return Save(completed, userState);
		}

		#endregion
	}
}
