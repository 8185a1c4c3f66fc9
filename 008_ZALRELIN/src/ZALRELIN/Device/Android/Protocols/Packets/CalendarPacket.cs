/*
 * XML shapes for calendar and calendar-event requests. CalendarQuery and CalendarEventQuery each
 * put a MediaAction and one node under a query element with the calendar or event namespace and no
 * paging param. XmlSerializer writes each node's public fields as same-named child elements.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Xml;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
	#region Calendar
	public class CalendarNode
	{
		[XmlAttribute]
		public int id;

        /// <summary>
        /// DefaultValue(0) makes XmlSerializer leave oldid out when it is 0. The event node's oldid
        /// has no such attribute and is always written.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(0)]
        public int oldid;

		public string calendarname;
		public string accountname;
		public string accounttype;

        public string ca__name;
		public string owner__account;
		/// <summary>
		/// These string defaults are serialized unless the caller changes them.
		/// </summary>
		public string visible = "1";
		public string calendar__access__level = "700";
		public string can__modify__timezone = "1";
		public string can__organizer__respond = "1";
		public string sync__events = "1";
	}

	public class CalendarQuery : IQQuery
	{
		public MediaAction action;
		[XmlElement("calendar")]
		public CalendarNode item;

		public CalendarQuery(MediaAction action,CalendarNode node)
			: base(Query.Calendar)
		{
			this.action = action;
			item = node;
		}
	}

	public class CalendarEventQuery : IQQuery
	{
		public MediaAction action;
		[XmlElement("event")]
		public CalendarEventNode item;

		public CalendarEventQuery(MediaAction action,CalendarEventNode node)
			:base(Query.CalendarEvent)
		{
			this.action = action;
			item = node;
		}
	}

	[XmlRoot("event")]
	public class CalendarEventNode
	{
		[XmlAttribute]
		public int id;

		public string syncid;

        [XmlAttribute]
        public int oldid;

		public string name;
		public long starttime;
		public long endtime;
		public string place;
		public string desc;
		public string timezone;

		/// <summary>
		/// XmlIgnore keeps these four repeat fields out of both serialization and deserialization;
		/// of the repeat-related values, only rrule appears in the XML.
		/// </summary>
		[XmlIgnore]
		public CalendarEventRepeatType repeat;
		[XmlIgnore]
		public int interval;
		[XmlIgnore]
		public int repeatcount;
		[XmlIgnore]
		public DateTime repeatuntiltime;
		

		public string accountname;
		public string accounttype;
		public int calendarid;
		public string calendarname;

		public int allday;
		public int hasalarm;

		public CalendarEventStatus status;
		public int visibility;
		public string duration;//event duration

		public int transparency;

		/// <summary>
		/// Serialized as an attendees element with one item child per entry; a null array writes no
		/// element.
		/// </summary>
		[XmlArrayItem("item")]
		[XmlArray("attendees")]
		public CalendarAttendeeNode[] attendees;
		[XmlArray("reminder")]
		[XmlArrayItem("item")]
		public CalendarReminderNode[] reminders;

		[XmlArray("alert")]
		[XmlArrayItem("item")]
		public CalendarAlertTimeNode[] alerts;

		public string rrule;

		public string originalid;
	}
	#endregion
}
