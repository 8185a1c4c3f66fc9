/*
 * Data shape of stored calendar events. CalendarEventContent wraps an array of CalendarEventRecord
 * entries. Each event nests its own arrays of reminder and attendee records, declared as types
 * inside CalendarEventRecord. Alongside the scheduling, account, status and alarm fields, the
 * record holds repeat settings (Repeat, Interval, RepeatUntilTime, RepeatCount) and the OriginID
 * and OriginDate pair.
 */
namespace ZALRELIN.Device.Backup.Serialization
{
	using System;
	using System.Reflection;
	
	/**
	 * {
	 * 		Events:
	 * 		[
	 * 			{
	 * 				"Id", "Title", "Description", "Place", "StartTime", "EndTime", "RepeatUntilTime", "Repeat", "Interval",
	 * 				"AccountName", "AccountType", "SyncId", "Notes", "CalendarId", "CalendarName", "Status", "HasAlarm",
	 * 				"Visibility", "Duration", "TimeZone", "AllDay", "IsTransparency",
	 * 
	 * 				"Reminders":
	 * 				[
	 * 					{"Id", "Minutes"}
	 * 				]
	 * 
	 * 				"Attendees"-
	 * 				[
	 * 					{"Id", "Name", "Email"}
	 * 				]
	 * 
	 * 				"OriginId", "OriginDate", "RepeatCount"
	 * 			}
	 * 		]
	 * }
	 */
	class CalendarEventContent
	{
		[Obfuscation]
		public CalendarEventRecord[] Events;
	}
	
	class CalendarEventRecord : DataRecord
	{
		/// <summary>
		/// Inside CalendarEventRecord, the name ReminderRecord resolves to this nested type, not to
		/// the ReminderRecord that the Reminder class wraps; code outside must qualify it as
		/// CalendarEventRecord.ReminderRecord.
		/// </summary>
		internal class ReminderRecord : DataRecord
		{
			[Obfuscation]
			public int		Id;
			/// <summary>
			/// Stored as a long rather than the int used for Id.
			/// </summary>
			[Obfuscation]
			public long		Minutes;
		}
		
		internal class AttendeeRecord : DataRecord
		{
			[Obfuscation]
			public int		Id;
			[Obfuscation]
			public string	Name;
			[Obfuscation]
			public string	Email;
		}
		
		[Obfuscation]
		public int		Id;
		[Obfuscation]
		public string	Title;
		[Obfuscation]
		public string	Description;
		[Obfuscation]
		public string	Place;
		[Obfuscation]
		public DateTime	StartTime;
		[Obfuscation]
		public DateTime	EndTime;
		[Obfuscation]
		public DateTime	RepeatUntilTime;
		[Obfuscation]
		public CalendarEventRepeatType	Repeat;
		[Obfuscation]
		public int		Interval;
		[Obfuscation]
		public string	AccountName;
		[Obfuscation]
		public string	AccountType;
		[Obfuscation]
		public string	SyncId;
		[Obfuscation]
		public string	Notes;
		[Obfuscation]
		public int		CalendarId;
		[Obfuscation]
		public string	CalendarName;
		[Obfuscation]
		public CalendarEventStatus	Status;
		[Obfuscation]
		public bool		HasAlarm;
		[Obfuscation]
		public CalendarEventVisibility	Visibility;
		[Obfuscation]
		public double	Duration;
		[Obfuscation]
		public string	TimeZone;
		[Obfuscation]
		public bool		AllDay;
		[Obfuscation]
		public CalendarEventTransparency	IsTransparency;
		
		/// <summary>
		/// Both arrays use the nested types, so every event owns its own reminder and attendee
		/// lists rather than referring to shared ones.
		/// </summary>
		[Obfuscation]
		public ReminderRecord[] Reminders;
		[Obfuscation]
		public AttendeeRecord[] Attendees;
		
		[Obfuscation]
		public int		OriginID;
		[Obfuscation]
		public DateTime	OriginDate;
		[Obfuscation]
		public int		RepeatCount;
	}
}
