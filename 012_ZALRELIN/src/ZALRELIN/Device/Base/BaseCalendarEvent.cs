using System;
using ZALRELIN.Device.Base;
namespace ZALRELIN.Device.Base {
	/// <summary>
	/// Every property forwards to a record field. TimeZone and IsBirthDayEvent are on the record
	/// but have no property here.
	/// </summary>
	public abstract class BaseCalendarEvent<T> : DataItem<T>, ICalendarEventData where T : BaseCalendarEventRecord, new() {
		public BaseCalendarEvent() {
		}
		public BaseCalendarEvent(T instance)
			: base(instance) {

		}

		public string SyncId { get { return this.Record.SyncId; } set { this.Record.SyncId = value; } }

		public string Title { get { return this.Record.Title; } set { this.Record.Title = value; } }

		public string Description { get { return this.Record.Description; } set { this.Record.Description = value; } }

		public string Place { get { return this.Record.Place; } set { this.Record.Place = value; } }

		public DateTime StartTime { get { return this.Record.StartTime; } set { this.Record.StartTime = value; } }

		public DateTime EndTime { get { return this.Record.EndTime; } set { this.Record.EndTime = value; } }

		public CalendarEventRepeatType Repeat { get { return this.Record.Repeat; } set { this.Record.Repeat = value; } }

		/// <summary>
		/// Maps to the record field spelled RepeatUtilTime.
		/// </summary>
		public DateTime RepeatUntilTime { get { return this.Record.RepeatUtilTime; } set { this.Record.RepeatUtilTime = value; } }

		public string Notes { get { return this.Record.Notes; } set { this.Record.Notes = value; } }

		public int CalendarId { get { return this.Record.CalendarId; } set { this.Record.CalendarId = value; } }

		public string CalendarName { get { return this.Record.CalendarName; } set { this.Record.CalendarName = value; } }

		public CalendarEventStatus Status { get { return this.Record.Status; } set { this.Record.Status = value; } }

		public bool HasAlarm { get { return this.Record.HasAlarm; } set { this.Record.HasAlarm = value; } }

		public CalendarEventVisibility Visibility { get { return this.Record.Visibility; } set { this.Record.Visibility = value; } }

		/// <summary>
		/// Stored separately, so setting StartTime or EndTime does not recompute it. A 10:00 to
		/// 11:00 event keeps whatever Duration was set.
		/// </summary>
		public TimeSpan Duration { get { return this.Record.Duration; } set { this.Record.Duration = value; } }

		public bool AllDay { get { return this.Record.AllDay; } set { this.Record.AllDay = value; } }

		/// <summary>
		/// Despite its name, this returns the transparency enum, not a bool.
		/// </summary>
		public CalendarEventTransparency IsTransparency { get { return this.Record.Transparency; } set { this.Record.Transparency = value; } }

		public int Id { get { return this.Record.Id; } set { this.Record.Id = value; } }

		public string AccountName { get { return this.Record.AccountName; } set { this.Record.AccountName = value; } }

		public string AccountType { get { return this.Record.AccountType; } set { this.Record.AccountType = value; } }

		public int Interval { get { return this.Record.Interval; } set { this.Record.Interval = value; } }

		public int OriginID { get { return this.Record.OriginID; } set { this.Record.OriginID = value; } }

		/// <summary>
		/// Unset DateTime fields hold DateTime.MinValue, the value-type default.
		/// </summary>
		public DateTime OriginDate { get { return this.Record.OriginDate; } set { this.Record.OriginDate = value; } }

		public int RepeatCount { get { return this.Record.RepeatCount; } set { this.Record.RepeatCount = value; } }
	}
	public class BaseCalendarEventRecord : DataRecord {
		//syncId
		public string SyncId;

		//事件名称
		public string Title;

		//描述
		public string Description;

		//地址
		public string Place;

		//开始时间
		public DateTime StartTime;

		//结束时间
		public DateTime EndTime;

		//事件重复类型
		public CalendarEventRepeatType Repeat;

		//间隔
		public int Interval;

		//重复结束时间
		public DateTime RepeatUtilTime;

		//备注
		public string Notes;

		//日历ID
		public int CalendarId;

		//日历名称
		public string CalendarName;

		//状态
		public CalendarEventStatus Status;

		//提醒闹钟否
		public bool HasAlarm;

		/// <summary>
		/// Read and written through the Visibility property.
		/// </summary>
		public CalendarEventVisibility Visibility;

		//持续时间
		public TimeSpan Duration;

		//时区名称
		public string TimeZone;

		//是否全天事件
		public bool AllDay;

		/// <summary>
		/// Exposed through the IsTransparency property.
		/// </summary>
		public CalendarEventTransparency Transparency;

		//RecordID
		public int Id;

		/// <summary>
		/// Kept on each event record as well as on calendar records.
		/// </summary>
		public string AccountName;

		public string AccountType;

		//是否生日
		public bool IsBirthDayEvent;

		//原始事件ID
		public int OriginID;

		//原始事件日期
		public DateTime OriginDate;

		//重复次数
		public int RepeatCount;

	}

}
