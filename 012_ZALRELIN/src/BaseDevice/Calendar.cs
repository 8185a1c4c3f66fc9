/*
 * Exposes calendar and calendar-event records to the API layer: each ApiBase class wraps a model
 * of plain fields, and its properties read and write those fields directly, with no validation or
 * conversion. CalendarModel carries account, title, id and sync id; CalendarEventModel carries the
 * event's timing, recurrence, reminder, status and ownership data. Because the properties only
 * forward values, they enforce no rule on ranges or consistency, such as an end date falling after
 * the start.
 */
using System;
using Device = ZALRELIN.Device;
namespace BaseDevice
{
	/// <summary>
	/// Abstract base for calendar wrappers; TModel must derive from CalendarModel so that the
	/// lowercase fields used below exist on Model.
	/// </summary>
	public abstract class CalendarApiBase<TModel> : ApiSyncBase<TModel>, ICalendar, ITitledItem, ISyncNotify, IApiSyncBase, IIdentifiedItem
		where TModel : CalendarModel, new()
	{
		public CalendarApiBase()
		{
		}

		public CalendarApiBase(TModel model) : base(model)
		{
		}

		public string AccountName
		{
			get
			{
				return this.Model.accountName;
			}
			set
			{
				this.Model.accountName = value;
			}
		}

		public string AccountType
		{
			get
			{
				return this.Model.accountType;
			}
			set
			{
				this.Model.accountType = value;
			}
		}

		public string Title
		{
			get
			{
				return this.Model.title;
			}
			set
			{
				this.Model.title = value;
			}
		}

		public int Id
		{
			get
			{
				return this.Model.id;
			}
			set
			{
				this.Model.id = value;
			}
		}
	}
	/// <summary>
	/// Plain field bag for one calendar event, read and written through CalendarEventApiBase; that
	/// wrapper has no property for ExternalId or Deleted.
	/// </summary>
	public class CalendarEventModel : SyncModelBase
	{
		public string Uid;

		public string Title;

		public string Location;

		public string Description;

		public DateTime StartDate;

		public DateTime EndDate;

		/// <summary>
		/// RepeatType, RepeatInterval, RepeatCount and RepeatEndDate together describe recurrence;
		/// they are stored independently and no combination of them is checked.
		/// </summary>
		public Device.CalendarEventRepeatType RepeatType;

		public int RepeatInterval;

		public DateTime RepeatEndDate;

		public string TimeZoneName;

		public int RepeatCount;

		public string Url;

		public Device.CalendarEventStatus Status;

		public bool AllDay;

		public Device.CalendarEventVisibility Visibility;

		/// <summary>
		/// ReminderOffset is separate from HasReminder, so a zero offset does not by itself mean
		/// the event has no reminder.
		/// </summary>
		public TimeSpan ReminderOffset;

		public string ExternalId;

		public bool HasReminder;

		public Device.CalendarEventTransparency Transparency;

		public int Id;

		public string AccountName;

		public string AccountType;

		public bool Deleted;

		public int CalendarId;

		public DateTime LastModified;

		public int Sequence;

		public CalendarEventModel()
		{
		}
	}
	/// <summary>
	/// Field bag for one calendar; CalendarApiBase has no property for syncId, so its interface
	/// exposes only the account, title and id.
	/// </summary>
	public class CalendarModel : SyncModelBase
	{
		public string accountName;

		public string accountType;

		public string title;

		public int id;

		public string syncId;

		public CalendarModel()
		{
		}
	}
	/// <summary>
	/// Abstract base for event wrappers; each property forwards to the field of the same name on
	/// Model, so writes made directly on the model show up through the wrapper, and writes through
	/// the wrapper show up on the model.
	/// </summary>
	public abstract class CalendarEventApiBase<TModel> : ApiSyncBase<TModel>, ICalendarEvent, ITitledItem, ISyncNotify, IApiSyncBase, IIdentifiedItem, IEventRecurrence
		where TModel : CalendarEventModel, new()
	{
		public CalendarEventApiBase()
		{
		}

		public CalendarEventApiBase(TModel model) : base(model)
		{
		}

		public string Uid
		{
			get
			{
				return this.Model.Uid;
			}
			set
			{
				this.Model.Uid = value;
			}
		}

		public string Title
		{
			get
			{
				return this.Model.Title;
			}
			set
			{
				this.Model.Title = value;
			}
		}

		public string Location
		{
			get
			{
				return this.Model.Location;
			}
			set
			{
				this.Model.Location = value;
			}
		}

		public string Description
		{
			get
			{
				return this.Model.Description;
			}
			set
			{
				this.Model.Description = value;
			}
		}

		public DateTime StartDate
		{
			get
			{
				return this.Model.StartDate;
			}
			set
			{
				this.Model.StartDate = value;
			}
		}

		public DateTime EndDate
		{
			get
			{
				return this.Model.EndDate;
			}
			set
			{
				this.Model.EndDate = value;
			}
		}

		public Device.CalendarEventRepeatType RepeatType
		{
			get
			{
				return this.Model.RepeatType;
			}
			set
			{
				this.Model.RepeatType = value;
			}
		}

		public DateTime RepeatEndDate
		{
			get
			{
				return this.Model.RepeatEndDate;
			}
			set
			{
				this.Model.RepeatEndDate = value;
			}
		}

		public string TimeZoneName
		{
			get
			{
				return this.Model.TimeZoneName;
			}
			set
			{
				this.Model.TimeZoneName = value;
			}
		}

		public int RepeatCount
		{
			get
			{
				return this.Model.RepeatCount;
			}
			set
			{
				this.Model.RepeatCount = value;
			}
		}

		public string Url
		{
			get
			{
				return this.Model.Url;
			}
			set
			{
				this.Model.Url = value;
			}
		}

		public Device.CalendarEventStatus Status
		{
			get
			{
				return this.Model.Status;
			}
			set
			{
				this.Model.Status = value;
			}
		}

		public bool AllDay
		{
			get
			{
				return this.Model.AllDay;
			}
			set
			{
				this.Model.AllDay = value;
			}
		}

		public Device.CalendarEventVisibility Visibility
		{
			get
			{
				return this.Model.Visibility;
			}
			set
			{
				this.Model.Visibility = value;
			}
		}

		public TimeSpan ReminderOffset
		{
			get
			{
				return this.Model.ReminderOffset;
			}
			set
			{
				this.Model.ReminderOffset = value;
			}
		}

		public bool HasReminder
		{
			get
			{
				return this.Model.HasReminder;
			}
			set
			{
				this.Model.HasReminder = value;
			}
		}

		public Device.CalendarEventTransparency Transparency
		{
			get
			{
				return this.Model.Transparency;
			}
			set
			{
				this.Model.Transparency = value;
			}
		}

		public int Id
		{
			get
			{
				return this.Model.Id;
			}
			set
			{
				this.Model.Id = value;
			}
		}

		public string AccountName
		{
			get
			{
				return this.Model.AccountName;
			}
			set
			{
				this.Model.AccountName = value;
			}
		}

		public string AccountType
		{
			get
			{
				return this.Model.AccountType;
			}
			set
			{
				this.Model.AccountType = value;
			}
		}

		public int RepeatInterval
		{
			get
			{
				return this.Model.RepeatInterval;
			}
			set
			{
				this.Model.RepeatInterval = value;
			}
		}

		public int CalendarId
		{
			get
			{
				return this.Model.CalendarId;
			}
			set
			{
				this.Model.CalendarId = value;
			}
		}

		public DateTime LastModified
		{
			get
			{
				return this.Model.LastModified;
			}
			set
			{
				this.Model.LastModified = value;
			}
		}

		public int Sequence
		{
			get
			{
				return this.Model.Sequence;
			}
			set
			{
				this.Model.Sequence = value;
			}
		}
	}
}
