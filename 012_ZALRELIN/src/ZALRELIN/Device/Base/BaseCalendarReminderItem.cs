using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.Base {
	public class BaseReminderItemRecord : DataRecord {

		/// <summary>
		/// ID
		/// </summary>
		public int id;
		/// <summary>
		/// Links the reminder to an event; the wrapper has no property for it.
		/// </summary>
		public int calendarEventId;
		/// <summary>
		/// 分钟数
		/// </summary>
		public long minutes;
		/// <summary>
		/// UUID
		/// </summary>
		public string SyncId;
	}
	/// <summary>
	/// Only Minutes and Id are exposed; minutes is a long.
	/// </summary>
	public abstract class BaseReminderItem<T> : DataItem<T>, ICalendarReminderItem where T : BaseReminderItemRecord, new() {
		protected BaseReminderItem() {

		}
		public long Minutes {
			get { return this.Record.minutes; }
			set { this.Record.minutes = value; }
		}
		public int Id {
			get { return this.Record.id; }
			set { this.Record.id = value; }
		}

	}
}
