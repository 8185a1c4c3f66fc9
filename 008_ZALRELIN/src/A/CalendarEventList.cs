/*
 * Holds the calendar events of a CalendarSync and keeps them in step with the device over the
 * owner's channel. KB sends a get query with a count, and OnEventsResponse rebuilds the list from
 * the reply with one QG per returned node. LB collects the locally changed events, queues the task
 * each one returns into a CK task, and starts it. syncState is Loading or Changeing while a
 * request runs. It becomes Done afterwards, or Error when a load reply is not a plain response.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device;
using ZALRELIN.Tasks;

using ZALRELIN.Device.Android.Protocols.Packets;
using ZALRELIN.Device.Android.DataCollector;

namespace A
{
    internal class CalendarEventList : DataItemList<QG , IKH>, GKH, VMH, System.Collections.Generic.ICollection<IKH>, System.Collections.Generic.IEnumerable<IKH>, System.Collections.IEnumerable , WJK, UJK, QJK, TJK
    {

        /// <summary>
        /// Shared with CalendarSync, which sets it through the internal SyncState setter after
        /// clearing the device's events.
        /// </summary>
        private RJK syncState;

        private CalendarSync owner;

        internal CalendarEventList(CalendarSync owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Empties the list and resets the state to None locally, without sending anything to the
        /// device.
        /// </summary>
        internal void Reset()
        {
            this.syncState = RJK.None;
            base.ListClear();
        }

        public MMK KB(BKK callback, object state)
        {
            // Defaults to loading 100 events with no progress sink.
            return this.KB(100, (WMH) null, callback, state);
        }

        public MMK KB(int count, WMH progress, BKK callback, object state)
        {
            this.syncState = RJK.Loading;
            // CalendarSync.KB queues this same query with this same handler, so OnEventsResponse
            // serves both load paths.
            return this.owner.Channel.FB(new IQPacket(IQPacketType.@get, new IQQuery(ResourceStrings.Get(921), count)), new IQResponseEventHandler(this.OnEventsResponse), progress, callback, state);
        }

        internal void OnEventsResponse(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                // The list is cleared only once a real response has arrived, so a failed load
                // keeps the previous items.
                base.ListClear();
                CalendarEventResponse response = e.GetResponse<CalendarEventResponse>();
                
                if (response.items != null)
                {
                    CalendarEventNode[] nodes = response.items;
                    for (int i = 0; i < EP.I(nodes); i++)
                    {
                        CalendarEventNode node = nodes[i];
                        // A node that fails is logged and skipped, and the other nodes still load.
                        // Because ListAdd runs before YQ, an event whose YQ throws stays in the
                        // list.
                        try
                        {
                            QG calendarEvent = new QG(this.owner, node);
                            base.ListAdd(calendarEvent);
                            calendarEvent.YQ();
                        }
                        catch (Exception ex)
                        {
                            OUK.Z(ResourceStrings.Get(966), ex);
                        }
                    }
                }
                // Done is set even when the reply has no items, which leaves the list empty.
                this.syncState = RJK.Done;
            }
            else
            {
                this.syncState = RJK.Error;
            }
        }

        public MMK LB(BKK callback, object state)
        {
            return this.LB(callback, (DKK) null, state);
        }

        public MMK LB(BKK callback, DKK itemCallback, object state)
        {
            // The state stays Changeing unless OnChangesCompleted sees Successful, because that
            // handler has no failure branch.
            this.syncState = RJK.Changeing;
            CK task = new CK(this.owner.Channel, new BKK(this.OnChangesCompleted), callback, state);
            QG[] changes = base.GetChanges();

            for (int i = 0; i < YO.I(changes); i++)
            {
                QG calendarEvent = changes[i];
                // The same itemCallback and state go to every changed event's GZ.
                task.UF(calendarEvent.GZ(itemCallback, state));
            }
            task.FB();
            return task;
        }

        private void OnChangesCompleted(object sender, CKK e)
        {
            if (e.IB == AKK.Successful)
            {
                this.syncState = RJK.Done;
            }
        }

        public VJK OB
        {
            get { return VJK.ReadWrite; }
        }

        public RJK SyncState
        {
            get { return this.syncState; }
            internal set { this.syncState = value; }
        }

        public SJK PB
        {
            get { return SJK.ReadWrite; }
        }

        /// <summary>
        /// New events go through base.Add, whereas loaded events go through ListAdd.
        /// </summary>
        public IKH JB()
        {
            QG calendarEvent = new QG(this.owner);
            base.Add(calendarEvent);
            return calendarEvent;
        }

        IKH GKH.UD(int I)
        {
            return this.UD(I);
        }

        /// <summary>
        /// Linear search on WC. The first match is returned, or null when no event has that value.
        /// </summary>
        public QG UD(int I)
        {
            foreach (QG calendarEvent in this)
            {
                if (calendarEvent.WC == I)
                {
                    return calendarEvent;
                }
            }
            return null;
        }

        void GKH.RemoveAt(int I)
        {
            base.RemoveAt(I);
        }

        IKH GKH.get_VL(int I)
        {
            return base[I];
        }

        /// <summary>
        /// CalendarSync.SyncVersion adds this value to the calendars' HZ.
        /// </summary>
        int QJK.SyncVersion
        {
            get { return base.HZ; }
        }

    }

}
