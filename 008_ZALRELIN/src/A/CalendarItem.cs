/*
 * Represents one calendar of a CalendarSync, with its fields kept in the nested CalendarData, and
 * turns a pending add, delete or update into a task on the owner's channel. GZ chooses the task by
 * the item's BU state. An add or update gets a task whose packet comes from BuildPacket and whose
 * reply goes to OnSaveResponse. A delete of an item with a nonzero WC gets a task with no reply
 * handler. A delete with WC zero is finished locally. When the device replies, OnSaveResponse
 * takes the id it returns and repoints events that still carry the old id.
 */
using System;
using ZALRELIN.Device;
using ZALRELIN.Tasks;
using ZALRELIN.Device.Android.Protocols.Packets;
using ZALRELIN.Device.Android.DataCollector;

namespace A
{
    internal class CalendarItem : PMH<CalendarItem.CalendarData>, DKH, ZJK, EKH, XVD, ANH, YJK
    {

        private CalendarSync owner;

        internal CalendarItem(CalendarSync owner)
        {
            this.owner = owner;
            // A new calendar gets a random id, seeded from the hash of a fresh GUID.
            // OnSaveResponse replaces it once the device returns its own id.
            this.AQ.id =(new Random(Guid.NewGuid().GetHashCode())).Next();
        }

        internal CalendarItem(CalendarSync owner, CalendarNode node)
        {
            this.owner = owner;
            this.AQ.Load(node);
        }

        /// <summary>
        /// Runs the task at once on the owner's channel. The result is null when GZ produced no
        /// task.
        /// </summary>
        public MMK LB(DKK callback, object state)
        {
            WJ task = GZ(callback, state);
            if (task != null)
            {
                task.FB(this.owner.Channel);
            }
            return task;
        }

        public WJ GZ(DKK callback, object state)
        {
            switch (base.BU)
            {
            case YVD.Add:
                return CreateTask(new IQResponseEventHandler(this.OnSaveResponse), callback, state);
                
            case YVD.Delete:
                // When WC is zero, no request is sent: YQ runs and the callback, if there is one,
                // receives Successful straight away with this item and state.
                if (base.WC != 0)
                {
                    return CreateTask((IQResponseEventHandler)(null), callback, state);
                }
                else
                {
                    this.YQ();
                    if (callback != null)
                    {
                        callback((object)this, new EKK(state, (object)this, AKK.Successful, 0, string.Empty, FKK.@string));
                    }
                }
                break;
            case YVD.Update:
                return CreateTask(new IQResponseEventHandler(this.OnSaveResponse), callback, state);
                
            }
            // Reached for a local delete and for any BU value other than Add, Delete or Update.
            return null;
        }

        private WJ CreateTask(IQResponseEventHandler handler, DKK callback, object state)
        {
            // The packet is built later through the DK delegate, so it reflects BU at the time BK
            // calls BuildPacket.
            return new BK(this, new DK(this.BuildPacket), handler, callback, state);
        }

        private IQPacket BuildPacket(XVD item)
        {
            MediaAction action = MediaAction.none;
            switch (base.BU)
            {
                case YVD.Add:
                    action = MediaAction.add;
                    break;
                case YVD.Delete:
                    action = MediaAction.remove;
                    break;
                case YVD.Update:
                    action = MediaAction.update;
                    break;
            }
            // No packet is produced when BU is none of the three handled states.
            if (action != MediaAction.none)
            {
                return new IQPacket(IQPacketType.@set, new CalendarQuery(action, this.AQ.ToNode(base.BU)));
            }
            return null;
        }

        private void OnSaveResponse(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                CalendarResponse response = e.GetResponse<CalendarResponse>();
                if (response.items != null)
                {
                    CalendarNode[] nodes = response.items;
                    for (int i = 0; i < BP.I(nodes); i++)
                    {
                        CalendarNode node = nodes[i];
                        // Only a node with both id and oldid nonzero changes anything.
                        if ((node.id != 0) && (node.oldid != 0) && (node.id != 0))
                        {
                            // Takes the device's id, then sets every event in owner.QD whose JQ
                            // equals oldid to the new id. Each repointed event has its GZ flag
                            // set, so a later reply cannot move it again.
                            this.AQ.id = node.id;
                            
                            foreach (QG calendarEvent in this.owner.QD)
                            {
                                if (calendarEvent.JQ == node.oldid)
                                {
                                    if (!calendarEvent.GZ)
                                    {
                                        calendarEvent.JQ = this.AQ.id;
                                        calendarEvent.GZ = true;
                                    }
                                }
                            }
                            
                        }
                        // The loop ends after its first pass, so only nodes[0] is read; with three
                        // nodes, the second and third are ignored.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Copies WC and GC from the object that ZO.I returns. Empty JF and IF values are replaced
        /// with resource strings. Nothing happens when ZO.I returns null.
        /// </summary>
        public virtual void TD(object I)
        {
            DKH v = ZO.I(I);
            if (v != null)
            {
                base.WC = v.WC;
                base.GC = v.GC;
                base.JF = (string.IsNullOrEmpty(v.JF) ? ResourceStrings.Get(932) : v.JF);
                base.IF = (!string.IsNullOrEmpty(v.IF) ? v.IF : ResourceStrings.Get(943));
            }
        }
        
        public class CalendarData : QMH
        {
            public void Load(CalendarNode node)
            {
                this.id = node.id;
                this.title = node.calendarname;
                this.accountName = node.accountname;
                this.accountType = node.accounttype;
            }

            /// <summary>
            /// The id is always copied, but the name and account fields are filled only for Add and
            /// Update. accounttype is always a fixed resource string rather than the stored
            /// accountType. For a delete, ca__name and owner__account copy the unset accountname.
            /// </summary>
            public CalendarNode ToNode(YVD setType)
            {
                CalendarNode node = new CalendarNode();
                node.id = this.id;
                switch (setType)
                {
                case YVD.Add:
                case YVD.Update:
                    node.calendarname = this.title;
                    node.accountname = this.accountName;
                    node.accounttype = ResourceStrings.Get(932);
                    break;
                }
                node.ca__name = node.accountname;
                node.owner__account = node.accountname;
                return node;
            }
        }
    }

}
