/*
 * Describes calendar events as editable records. Timing, recurrence (type, interval and end),
 * alarm, visibility and transparency are settable, while Sequence, LastModified and CalendarId are
 * read-only. ICalendarEventItem adds alarm and attendee collections. Each collection offers
 * creation through Add, removal by index, lookup by an integer id in Find and positional indexing.
 */
using A;
using System;
using System.Collections;
using System.Collections.Generic;
using ZALRELIN.Device;

namespace MobileDevice
{
	public interface ICalendarEvent : XVD, ANH, INotable
	{
		string Uid { get; set; }

		string Title { get; set; }

		string Location { get; set; }

		string Description { get; set; }

		DateTime StartTime { get; set; }

		DateTime EndTime { get; set; }

		CalendarEventRepeatType RepeatType { get; set; }

		int RepeatInterval { get; set; }

		DateTime RepeatEndTime { get; set; }

		string TimeZone { get; set; }

		int Priority { get; set; }

		string Organizer { get; set; }

		CalendarEventStatus Status { get; set; }

		bool HasAlarm { get; set; }

		CalendarEventVisibility Visibility { get; set; }

		TimeSpan AlarmOffset { get; set; }

		bool IsAllDay { get; set; }

		CalendarEventTransparency Transparency { get; set; }

		/// <summary>
		/// Sequence, LastModified and CalendarId have only getters, so callers cannot change them
		/// through this interface.
		/// </summary>
		int Sequence { get; }

		DateTime LastModified { get; }

		int CalendarId { get; }
	}

	public interface ICalendarEventItem : ICalendarEvent, YJK, XVD, ANH, INotable
	{
		IEventAlarmCollection Alarms { get; }

		IEventAttendeeCollection Attendees { get; }
	}

	public interface ICalendarEventCollection : ICollection<ICalendarEventItem>, WJK, IEnumerable<ICalendarEventItem>, IEnumerable, UJK, QJK, TJK
	{
		ICalendarEventItem Add();

		void RemoveAt(int index);

		ICalendarEventItem Find(int id);

		ICalendarEventItem this[int index] { get; }
	}

	public interface IEventAttendee : XVD, ANH
	{
		string Name { get; set; }

		string Email { get; set; }
	}

	public interface IEventAttendeeCollection : ICollection<IEventAttendee>, IEnumerable<IEventAttendee>, IEnumerable
	{
		IEventAttendee Add(string name, string email);

		void RemoveAt(int index);

		IEventAttendee Find(int id);

		IEventAttendee this[int index] { get; }
	}

	public interface IEventAlarm : XVD, ANH
	{
		/// <summary>
		/// Offset is a long with no unit stated here, unlike ICalendarEvent.AlarmOffset, which is a
		/// TimeSpan.
		/// </summary>
		long Offset { get; set; }
	}

	public interface IEventAlarmCollection : ICollection<IEventAlarm>, IEnumerable<IEventAlarm>, IEnumerable
	{
		IEventAlarm Add(long offset);

		void RemoveAt(int index);

		IEventAlarm Find(int id);

		IEventAlarm this[int index] { get; }
	}
}
