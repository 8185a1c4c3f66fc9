/*
 * Coordinates calendar data for a UF owner: an MG collection of calendars and a CalendarEventList
 * of events, both using the owner's PC channel. KB loads both in one CK task, routing the calendar
 * reply to calendars.CP and the event reply to events.OnEventsResponse. AB queues remove queries
 * for events and then calendars, and empties each list whose query succeeds. LB queues each
 * pending calendar change ahead of each pending event change. BB chooses among these by ZMH mode,
 * and this object's own syncState follows the CK results while each list keeps its own state.
 */
using System;
using ZALRELIN.Device;
using ZALRELIN.Tasks;
using ZALRELIN.Device.Android.Protocols.Packets;
using ZALRELIN.Device.Android.DataCollector;

namespace A
{
    internal class CalendarSync : CKH, VMH, YMH, UJK, QJK, TJK
    {
        
        /// <summary>
        /// Supplies the PC channel that every task here is built on.
        /// </summary>
        private UF owner;
        
        private CalendarEventList events;
        
        private MG calendars;

        private RJK syncState;

        public CalendarSync(UF owner)
        {
            this.owner = owner;
            this.calendars = new MG(this);
            this.events = new CalendarEventList(this);
        }

        /// <summary>
        /// Clears both lists and all states locally, without contacting the device.
        /// </summary>
        internal void Reset()
        {
            this.calendars.GZ();
            this.events.Reset();
            this.syncState = RJK.None;
        }

        public MMK KB(BKK callback, object state)
        {
            // Defaults to 100 events with no progress sink.
            return this.KB(100, (WMH) null, callback, state);
        }

        public MMK KB(int count, WMH progress, BKK callback, object state)
        {
            this.syncState = RJK.Loading;
            CK task = new CK(this.owner.PC, new BKK(this.OnLoadCompleted), callback, state);
            // The calendar query is queued first, without a count and without progress reporting.
            task.UF(new IQPacket(IQPacketType.@get, new IQQuery(ResourceStrings.Get(904))), new IQResponseEventHandler(calendars.CP), state, 3);
            // The count limits only the events query, and progress is reported for that query
            // alone.
            task.UF(new IQPacket(IQPacketType.@get, new IQQuery(ResourceStrings.Get(921), count)), new IQResponseEventHandler(this.events.OnEventsResponse), progress, state, 9);
            task.FB();
            return task;
        }

        private void OnLoadCompleted(object sender, CKK e)
        {
            if (e.IB == AKK.Successful)
            {
                this.syncState = RJK.Done;
            }
            else
            {
                this.syncState = RJK.Error;
            }
        }

        public MMK AB(BKK callback, object state)
        {
            // Delegate combination makes OnClearCompleted run alongside the caller's callback.
            // When callback is null, the sum is just OnClearCompleted.
            callback += new BKK(this.OnClearCompleted);
            CK task = new CK(this.owner.PC, callback, state);
            // Events are queued for removal before calendars.
            task.UF(new IQPacket(IQPacketType.@set, new MediaIQQuery(ResourceStrings.Get(921), MediaAction.@remove)), new IQResponseEventHandler(this.OnEventsCleared), state);
            task.UF(new IQPacket(IQPacketType.@set, new MediaIQQuery(ResourceStrings.Get(904), MediaAction.@remove)), new IQResponseEventHandler(this.OnCalendarsCleared), state);
            task.FB();
            return task;
        }

        /// <summary>
        /// OldDataJustWrite returns an already-completed GMK without contacting the device.
        /// OldDataCindependent reloads only when the state is not yet Done. AllOld wipes the device
        /// data through AB. Any other mode throws.
        /// </summary>
        public MMK BB(ZMH mode, BKK callback, object state)
        {
            switch (mode)
            {
            case ZMH.OldDataJustWrite:
                return new GMK(true, callback, state);
                
            case ZMH.OldDataCindependent:
                if (SyncState == RJK.Done)
                {
                    return new GMK(true, callback, state);
                }
                return this.KB(callback, state);
                
            case ZMH.AllOld:
                return this.AB(callback, state);
            }
            throw new System.ArgumentOutOfRangeException(ResourceStrings.Get(137));
        }

        /// <summary>
        /// Returns null for every mode.
        /// </summary>
        public MMK CB(ZMH mode, BKK callback, object state)
        {
            return null;
        }

        private void OnClearCompleted(object sender, CKK e)
        {
            if (e.IB == AKK.Successful)
            {
                this.syncState = RJK.Done;
            }
            else
            {
                this.syncState = RJK.Error;
            }
        }

        /// <summary>
        /// On failure the local events are kept and only their state becomes Error.
        /// </summary>
        private void OnEventsCleared(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                this.events.ListClear();
                this.events.SyncState = RJK.Done;
            }
            else
            {
                this.events.SyncState = RJK.Error;
            }
        }

        /// <summary>
        /// Works like OnEventsCleared, but for the calendar list.
        /// </summary>
        private void OnCalendarsCleared(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                this.calendars.ListClear();
                this.calendars.SyncState = RJK.Done;
            }
            else
            {
                this.calendars.SyncState = RJK.Error;
            }
        }

        public UF Owner
        {
            get { return this.owner; }
        }

        public HM Channel
        {
            get { return this.owner.PC; }
        }

        public GKH QD
        {
            get { return this.events; }
        }

        public FKH RD
        {
            get { return this.calendars; }
        }

        public CalendarEventList Events
        {
            get { return this.events; }
        }

        public MG Calendars
        {
            get { return this.calendars; }
        }

        public RJK SyncState
        {
            get { return this.syncState; }
        }

        /// <summary>
        /// Sum of both lists' HZ values; for example, events at 4 and calendars at 2 give 6.
        /// </summary>
        public int SyncVersion
        {
            get { return ((TVD)this.events).HZ + ((TVD)this.calendars).HZ; }
        }

        public SJK PB
        {
            get { return SJK.ReadWrite; }
        }

        public VJK OB
        {
            get { return VJK.ReadWrite; }
        }

        /// <summary>
        /// No completion handler is attached, so this object's syncState is left as it was. Each GZ
        /// gets a null callback and YN.I as state. A calendar deleted with WC zero finishes inside
        /// GZ and returns null, and that null is still passed to UF.
        /// </summary>
        public MMK LB(BKK callback, object state)
        {
            CK task = new CK(this.owner.PC, callback, state);
            CalendarItem[] calendarChanges = this.Calendars.GetChanges();
            for (int i = 0; i < XO.I(calendarChanges); i++)
            {
                CalendarItem calendar = calendarChanges[i];
                WJ calendarTask = calendar.GZ(null, YN.I);
                task.UF(calendarTask);
            }
            QG[] eventChanges = this.Events.GetChanges();
            for (int i = 0; i < YO.I(eventChanges); i++)
            {
                QG calendarEvent = eventChanges[i];
                WJ eventTask = calendarEvent.GZ(null, YN.I);
                task.UF(eventTask);
            }
            task.FB();
            return task;
        }

    }

}
