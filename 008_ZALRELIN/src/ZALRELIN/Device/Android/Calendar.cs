/*
 * Represents Android calendar events, with their reminders and attendees, as change-tracked data
 * items and turns their pending changes into IQ "set" packets for the device. A CalendarEvent is
 * built either from a CalendarEventNode sent by the device or empty with a random temporary id,
 * and it owns an EventReminders and an EventAttendees list whose items use the same
 * Add/Update/Delete status model. Flush hands a deferred request to the device connection, and the
 * packet is built from the event's Status. For adds and updates, OnResponsed copies
 * device-assigned ids over temporary ones, then accepts changes on reminders, attendees and the
 * event, in that order. SetData fills an event by copying another IEvent.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ZALRELIN.Device.Android
{
    using Protocols.Packets;

    #region CalendarEvent

    partial class CalendarEvent : EventDataItem<CalendarEvent.Data>, IEvent
    {
        public partial class Data : EventDataItemDataBase
        {
            public Data() : base() { }
        }

        /// <summary>
        /// Owning calendar device, used for its Connection when flushing and for its Events when an
        /// event's id is changed after a response.
        /// </summary>
        private CalendarDevice device;
        private EventReminders reminders;
        private EventAttendees attendees;
        /// <summary>
        /// Starts true. SetData clears it before assigning Id, and callers can read or set it
        /// through Modify.
        /// </summary>
        private bool modify = true;

        /// <summary>
        /// Loads an event that already exists on the device, including its reminder and attendee
        /// nodes.
        /// </summary>
        internal CalendarEvent(CalendarDevice device, CalendarEventNode from)
        {
            this.device = device;
            base.dataValue.LoadData(from);
            this.reminders = new EventReminders(from.reminders);
            this.attendees = new EventAttendees(from.attendees);
        }
        /// <summary>
        /// Creates a local, not yet sent event with empty reminder and attendee lists.
        /// </summary>
        internal CalendarEvent(CalendarDevice device)
        {
            this.device = device;
            this.reminders = new EventReminders(null);
            this.attendees = new EventAttendees(null);
            // Generate a temporary id for the new added event.
            base.dataValue.id = new Random(Guid.NewGuid().GetHashCode()).Next();
            // A zero duration is what SetData treats as "derive from EndTime - StartTime" when
            // copying from another event.
            base.dataValue.duration = TimeSpan.Zero;
        }

        // Implement Interface IEvent.
        #region IEvent

        public MMKeyValue<int, object> Flush(SendDataDoneHandler done, object state)
        {
            // Returns null when the current Status needs nothing sent. Otherwise the request is
            // sent on the device connection and also returned to the caller.
            DataRequest request = CreatePacket(done, state);
            if (request != null)
            {
                MMKeyValue<int, object> ikv = request.Send(this.device.Connection);
            }
            return request;
        }

        /// <summary>
        /// Picks the request for the current Status. Add and Update get OnResponsed so that the
        /// device's ids and the accepted state are applied. Delete gets no response handler.
        /// </summary>
        public DataRequest CreatePacket(SendDataDoneHandler done, object state)
        {
            switch (base.Status)
            {
                case DataItemStatus.Add:
                    return CreatePacket(new IQResponseEventHandler(OnResponsed), done, state);
                case DataItemStatus.Delete:
                    // A DatabaseId of 0 means the device never stored this event, so no packet is
                    // built. The deletion is accepted locally, done (if any) is called with a
                    // Failure state, and the method returns null.
                    if (base.DatabaseId != 0)
                    {
                        return CreatePacket(null, done, state);
                    }
                    base.AcceptChanges();
                    if (done != null)
                    {
                        done(this, new SendDataDoneEventArgs(state, this, DataOperationType.Add, 0, string.Empty, DataOperationState.Failure));
                    }
                    break;
                case DataItemStatus.Update:
                    return CreatePacket(new IQResponseEventHandler(OnResponsed), done, state);
                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// The packet is not built here: DeferredDataRequest receives the private
        /// CreatePacket(IDataItem) as a creator and calls it when it needs the packet.
        /// </summary>
        private DataRequest CreatePacket(IQResponseEventHandler handler, SendDataDoneHandler done, object state)
        {
            return new DeferredDataRequest(this, new DataPacketCreator(CreatePacket), handler, done, state);
        }

        /// <summary>
        /// Maps Status to a MediaAction (Add→add, Delete→remove, Update→update). Any other status
        /// leaves none and yields a null packet.
        /// </summary>
        private IQPacket CreatePacket(IDataItem item)
        {
            MediaAction action = MediaAction.none;
            switch (base.Status)
            {
                case DataItemStatus.Add:
                    action = MediaAction.add;
                    break;
                case DataItemStatus.Delete:
                    action = MediaAction.remove;
                    break;
                case DataItemStatus.Update:
                    action = MediaAction.update;
                    break;
            }

            if (action != MediaAction.none)
            {
                CalendarEventNode data = this.CreateData();
                CalendarEventQuery calendar = new CalendarEventQuery(action, data);
                IQPacket packet = new IQPacket(ZALRELIN.Device.Android.Protocols.Packets.IQPacketType.set, calendar);
                return packet;
            }
            return null;
        }

        /// <summary>
        /// Looks up an event in the device's Events list by comparing the Id of each entry. Returns
        /// null when the list is null, when no entry matches, or when the match is not a
        /// CalendarEvent.
        /// </summary>
        private CalendarEvent FindEventByDatabaseId(int id)
        {
            CalendarEvent device = null;
            if (this.device.Events != null)
            {
                foreach (IEvent i in this.device.Events)
                {
                    if (i.Id == id)
                    {
                        device = (i as CalendarEvent);
                        break;
                    }
                }
            }
            return device;
        }

        /// <summary>
        /// Any response state other than IQResponseType.response leaves every status unchanged, so
        /// the changes stay pending.
        /// </summary>
        private void OnResponsed(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                CalendarEventResponse response = e.GetResponse<CalendarEventResponse>();
                if (response.items != null)
                {
                    foreach (CalendarEventNode d in response.items)
                    {
                        // Nodes with id 0 carry no assigned id and are skipped.
                        if (d.id != 0)
                        {
                            // Update modified event's id.
                            if (d.oldid != 0 && d.id != 0)
                            {
                                // The event the device knew by oldid, found in the device list,
                                // takes the new id. This event's own id is then overwritten too.
                                // For example, oldid 12345 and id 87 make both ids 87.
                                CalendarEvent a = FindEventByDatabaseId(d.oldid);
                                if (a != null)
                                {
                                    a.Id = d.id;
                                }
                                base.dataValue.id = d.id;
                            }
                            // Update attendees' id.
                            if (d.attendees != null)
                            {
                                foreach (CalendarAttendeeNode attend in d.attendees)
                                {
                                    // Only attendees reported with an oldid are remapped, from
                                    // their temporary id to the device's id. Attendees not found
                                    // locally are ignored.
                                    if (attend.oldid != 0)
                                    {
                                        EventAttendee ea = this.attendees.FindById(attend.oldid);
                                        if (ea != null)
                                        {
                                            ea.dataValue.id = attend.id;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Accepting changes on the child lists before the event itself clears all pending
                // reminder, attendee and event changes once the device has confirmed them.
                reminders.AcceptChanges();
                attendees.AcceptChanges();
                base.AcceptChanges();
            }
        }

        /// <summary>
        /// Builds the wire node for this event. Reminders, attendees and alert times are attached
        /// only for Add and Update, so a Delete node carries just the base data.
        /// </summary>
        public CalendarEventNode CreateData()
        {
            CalendarEventNode data = base.dataValue.CreateData(this, base.Status);
            switch (base.Status)
            {
                case DataItemStatus.Add:
                case DataItemStatus.Update:
                    data.reminders = reminders.CreateData(base.Status);
                    data.attendees = attendees.CreateData(base.Status);
                    // Each reminder becomes an absolute alert time: StartTime minus the reminder's
                    // minutes, marked as local time and converted with ToSysFILETIME. For example,
                    // a start at 10:00 with a 15-minute reminder gives an alarm at 09:45.
                    if (data.reminders != null && data.reminders.Length > 0)
                    {
                        List<CalendarAlertTimeNode> alertTimes = new List<CalendarAlertTimeNode>();
                        foreach (CalendarReminderNode reminder in data.reminders)
                        {
                            DateTime startTime = this.StartTime;
                            DateTime dateTime = startTime.AddMinutes(-reminder.minutes);
                            long sysTime = new DateTime(dateTime.Ticks, DateTimeKind.Local).ToSysFILETIME();
                            alertTimes.Add(new CalendarAlertTimeNode { alarmtime = sysTime });
                        }

                        data.alerts = alertTimes.ToArray();
                    }
                    break;
            }
            return data;
        }

        /// <summary>
        /// Does nothing unless from is an IEvent.
        /// </summary>
        public virtual void SetData(object from)
        {
            IEvent device = from as IEvent;
            DateTime minTime = default(DateTime);
            if (device != null)
            {
                base.UID = device.UID;

                // A source duration of zero is recomputed from EndTime - StartTime, but only when
                // both times differ from default(DateTime). Otherwise Duration keeps its current
                // value. For example, 09:00 to 10:30 gives 1:30.
                if (device.Duration == TimeSpan.Zero)
                {
                    if (device.StartTime != minTime && device.EndTime != minTime)
                    {
                        base.Duration = device.EndTime - device.StartTime;
                    }
                }
                else
                {
                    base.Duration = device.Duration;
                }

                base.LastModificationTime = device.LastModificationTime;
                base.DatabaseId = device.DatabaseId;
                base.UID = device.UID;

                base.Description = device.Description;
                base.DisplayName = device.DisplayName;

                base.Location = device.Location;
                base.Subject = device.Subject;
                base.Notes = device.Notes;

                base.PlaceName = device.PlaceName;
                base.EndTime = device.EndTime;
                base.RepeatUntilTime = device.RepeatUntilTime;
                base.RepeatCount = device.RepeatCount;
                base.StartTimeDiscard = device.StartTimeDiscard;
                base.StartTimezoneInfo = device.StartTimezoneInfo;
                base.StartTime = device.StartTime;
                base.CreationTime = device.CreationTime;
                base.EndTimeDiscard = device.EndTimeDiscard;
                base.RepeatFrequency = device.RepeatFrequency;
                base.RepeatCustomsInfo = device.RepeatCustomsInfo;
                base.EndTimezoneInfo = device.EndTimezoneInfo;

                // modify is cleared before Id is assigned from the source.
                this.modify = false;
                base.Id = device.Id;

                // Source reminders and attendees are added to the existing lists as new items with
                // fresh temporary ids. The list contents are not replaced.
                if (device.Reminders != null)
                {
                    foreach (IReminder reminder in device.Reminders)
                    {
                        // Negative or zero reminder minutes are stored as 0.
                        long minutes = reminder.Minutes > 0 ? reminder.Minutes : 0;
                        this.reminders.Add(new EventReminder(minutes));
                    }
                }
                if (device.Attendees != null)
                {
                    foreach (IAttendee attend in device.Attendees)
                    {
                        this.attendees.Add(new EventAttendee(attend.AttendeeName, attend.Email));
                    }
                }
            }
        }

        public bool Modify
        {
            get
            {
                return modify;
            }
            set
            {
                modify = value;
            }
        }

        public IReminders Reminders
        {
            get
            {
                return reminders;
            }
        }

        public IAttendees Attendees
        {
            get
            {
                return attendees;
            }
        }
        #endregion

    }

    #endregion CalendarEvent

    #region EventRemindTime

    /// <summary>
    /// Event notify time before event start time.
    /// </summary>
    class EventReminder : DataItem<EventReminder.Data>, IReminder
    {
        /// <summary>
        /// Event reminder data structure.
        /// </summary>
        public class Data : DataItemDataBase
        {
            /// <summary>
            /// Device id of the reminder, or a random temporary id until the device assigns one.
            /// </summary>
            public int id;
            public long minutes;

            public Data() { }

            public void LoadData(CalendarReminderNode data)
            {
                this.id = data.id;
                this.minutes = data.minutes;
            }
        }

        /// <summary>
        /// New reminder with a random non-negative temporary id, seeded from a fresh GUID's hash
        /// code.
        /// </summary>
        public EventReminder(long minutes)
        {
            // Generate a temporary id for the new reminder.
            base.dataValue.id = new Random(Guid.NewGuid().GetHashCode()).Next();
            base.dataValue.minutes = minutes;
        }

        public EventReminder(CalendarReminderNode data)
        {
            base.dataValue.LoadData(data);
        }

        /// <summary>
        /// The node always carries the id. Add sends state Add with minutes, Update sends the
        /// minutes without a state, Delete sends state Remove without minutes, and any other status
        /// sends only the id.
        /// </summary>
        public CalendarReminderNode CreateData()
        {
            CalendarReminderNode data = new CalendarReminderNode
            {
                id = this.DatabaseId
            };
            switch (Status)
            {
                case DataItemStatus.Add:
                    data.state = DataUpdateState.Add;
                    data.minutes = base.dataValue.minutes;
                    break;
                case DataItemStatus.Update:
                    data.minutes = base.dataValue.minutes;
                    break;
                case DataItemStatus.Delete:
                    data.state = DataUpdateState.Remove;
                    break;
                default:
                    break;
            }
            return data;
        }

        public int DatabaseId
        {
            get
            {
                return base.dataValue.id;
            }
        }

        ///<summary>
        ///Event notify time before event start time, in minutes.
        ///</summary>
        public long Minutes
        {
            get
            {
                return base.dataValue.minutes;
            }
            set
            {
                base.dataValue.minutes = value;
            }
        }

    }
    #endregion EventRemindTime

    #region EventReminders
    /// <summary>
    /// Support add new Reminder temporaryly, will update these reminders into database(replace).
    /// </summary>
    class EventReminders : DataItemList<EventReminder, IReminder>, IReminders
    {
        /// <summary>
        /// Reminders loaded from the device are inserted with ListAdd and have their changes
        /// accepted at once, unlike reminders added later through Add.
        /// </summary>
        public EventReminders(CalendarReminderNode[] reminders)
        {
            if (reminders != null)
            {
                foreach (CalendarReminderNode reminder in reminders)
                {
                    EventReminder er = new EventReminder(reminder);
                    base.ListAdd(er);
                    er.AcceptChanges();
                }
            }
        }
        /// <summary>
        /// Only items returned by GetSubChanges for the given status become nodes. If there are
        /// none, the result is an empty array, never null.
        /// </summary>
        public CalendarReminderNode[] CreateData(DataItemStatus status)
        {
            List<CalendarReminderNode> data = new List<CalendarReminderNode>();
            EventReminder[] tm = this.GetSubChanges(status);
            foreach (EventReminder reminder in tm)
            {
                data.Add(reminder.CreateData());
            }
            return data.ToArray();
        }

        public IReminder Add(long minutes)
        {
            EventReminder e = new EventReminder(minutes);
            this.Add(e);
            return e;
        }

        /// <summary>
        /// Linear search by DatabaseId. Returns the first match or null.
        /// </summary>
        public EventReminder FindById(int id)
        {
            foreach (EventReminder e in this)
            {
                if (e.DatabaseId == id)
                {
                    return e;
                }
            }
            return null;
        }

        IReminder IReminders.FindById(int id)
        {
            return FindById(id);
        }

        void IReminders.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        IReminder IReminders.this[int index]
        {
            get
            {
                return this[index];
            }
        }
    }
    #endregion

    #region EventAttendee

    /// <summary>
    /// One attendee of a calendar event, identified by an id that stays temporary until the device
    /// replies. OnResponsed rewrites it from the attendee node's oldid.
    /// </summary>
    class EventAttendee : DataItem<EventAttendee.Data>, IAttendee
    {
        public class Data : DataItemDataBase
        {
            public int id;
            public string name;
            public string email;

            public Data() { }

            public void LoadData(CalendarAttendeeNode data)
            {
                this.id = data.id;
                this.name = data.name;
                this.email = data.email;
            }
        }

        /// <summary>
        /// New attendee with a random non-negative temporary id, seeded from a fresh GUID's hash
        /// code.
        /// </summary>
        public EventAttendee(string name, string email)
        {
            // Generate a temporary id for the new attendee.
            base.dataValue.id = new Random(Guid.NewGuid().GetHashCode()).Next();
            base.dataValue.name = name;
            base.dataValue.email = email;
        }

        public EventAttendee(CalendarAttendeeNode data)
        {
            base.dataValue.LoadData(data);
        }

        /// <summary>
        /// Same per-status layout as the reminder node. Add and Update carry name and email, and
        /// only Add and Delete set a state.
        /// </summary>
        public CalendarAttendeeNode CreateData()
        {
            CalendarAttendeeNode data = new CalendarAttendeeNode
            {
                id = this.DatabaseId
            };
            switch (base.Status)
            {
                case DataItemStatus.Add:
                    data.state = DataUpdateState.Add;
                    data.name = base.dataValue.name;
                    data.email = base.dataValue.email;
                    break;
                case DataItemStatus.Update:
                    data.name = base.dataValue.name;
                    data.email = base.dataValue.email;
                    break;
                case DataItemStatus.Delete:
                    data.state = DataUpdateState.Remove;
                    break;
                default:
                    break;
            }
            return data;
        }
        public int DatabaseId
        {
            get
            {
                return base.dataValue.id;
            }
        }
        public string AttendeeName
        {
            get
            {
                return base.dataValue.name;
            }
            set
            {
                base.dataValue.name = value;
            }
        }
        public string Email
        {
            get
            {
                return base.dataValue.email;
            }
            set
            {
                base.dataValue.email = value;
            }
        }
    }
    #endregion EventAttendee

    #region EventAttendees
    class EventAttendees : DataItemList<EventAttendee, IAttendee>, IAttendees
    {

        /// <summary>
        /// Attendees loaded from the device are inserted with ListAdd and accepted at once, unlike
        /// attendees added through Add.
        /// </summary>
        public EventAttendees(CalendarAttendeeNode[] reminders)
        {
            if (reminders != null)
            {
                foreach (CalendarAttendeeNode reminder in reminders)
                {
                    EventAttendee er = new EventAttendee(reminder);
                    base.ListAdd(er);
                    er.AcceptChanges();
                }
            }
        }
        /// <summary>
        /// Builds one node per changed attendee reported by GetSubChanges for the status. The
        /// result is empty, never null, when nothing changed.
        /// </summary>
        public CalendarAttendeeNode[] CreateData(DataItemStatus status)
        {
            List<CalendarAttendeeNode> data = new List<CalendarAttendeeNode>();
            EventAttendee[] tm = this.GetSubChanges(status);
            foreach (EventAttendee reminder in tm)
            {
                data.Add(reminder.CreateData());
            }
            return data.ToArray();
        }

        public IAttendee Add(string name, string email)
        {
            EventAttendee e = new EventAttendee(name, email);
            this.Add(e);
            return e;
        }

        /// <summary>
        /// Linear search by DatabaseId. OnResponsed uses it to find an attendee by its temporary
        /// id.
        /// </summary>
        public EventAttendee FindById(int id)
        {
            foreach (EventAttendee e in this)
            {
                if (e.DatabaseId == id)
                {
                    return e;
                }
            }
            return null;
        }

        IAttendee IAttendees.FindById(int id)
        {
            return FindById(id);
        }

        void IAttendees.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        IAttendee IAttendees.this[int index]
        {
            get
            {
                return this[index];
            }
        }
    }

    #endregion
}
