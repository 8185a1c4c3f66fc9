/*
 * Serves the Android call-log data type and call-in notifications over the device manager's XML
 * channel. The constructor registers a handler for "missedcallevent" messages, which are parsed
 * and, when they carry an item, raised as CallInNotifyShow events. Execute dispatches Initialize,
 * Load and Clear to immediate completion, to loading the CallInEventList, or to a device-wide
 * delete. A successful delete empties the local list and marks it synchronized. CallInEvent wraps
 * a single log entry, sends its own add, update or remove packets, and resolves a display number
 * through the manager's contact phone numbers.
 */
using System;
using System.Xml;

namespace ZALRELIN.Device.Android
{
    using Protocols.Packets;

    #region CallLogs

    class CallLogDevice : IEventDevice, IDataOperationDevice
    {
        private const DataType defaultDataType = DataType.CallLog;

        private DeviceManager manager;
        private CallInEventList events;

        #region Constructors

        public CallLogDevice(DeviceManager manager)
        {
            this.manager = manager;
            this.events = new CallInEventList(this);
            // The handler is registered on construction, so notifications can arrive as soon as
            // the device exists.
            manager.XmlChannel.XmlReceived.Add("missedcallevent", XmlReceived_missedcallevent);
        }

        #endregion Constructors

        internal void UpdateSyncState()
        {
            this.events.UpdateSyncState();
        }

        void XmlReceived_missedcallevent(object sender, XmlElement xeElement)
        {
            // A null element is ignored. Messages whose body is not a CallInMsgBody, or that have
            // no item, raise nothing.
            if (xeElement == null) return;

            MsgResponsePacket response = new MsgResponsePacket(xeElement, typeof(MsgBodyType));
            CallInMsgBody body = response.Body as CallInMsgBody;
            if (body != null)
            {
                if (body.item != null)
                {
                    string number = body.item.number;
                    string name = body.item.name;
                    // The body's action is passed as an int along with the caller's number and
                    // name.
                    OnCallInNotifyShow(new CallInEventArgs(number, name, (int)body.action));
                }
            }
        }

        private void OnCallInNotifyShow(CallInEventArgs e)
        {
            CallInNotifyShowEventHandler handler = this.CallInNotifyShow;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public MMKeyValue<int, object> DeleteAllLog(DataDoneHandler done, object state)
        {
            // A remove query with an empty id string is sent to clear every call log on the
            // device. DeleteAllLog_Responsed updates the local state when the reply arrives.
            return this.Connection.Write(new IQPacket(IQPacketType.set, new MediaIQQuery(string.Empty, MediaAction.remove)), new IQResponseEventHandler(DeleteAllLog_Responsed), done, state);
        }

        private void DeleteAllLog_Responsed(object sender, IQResponseEventArgs e)
        {
            // The local list is emptied only after the device confirms. Any other response marks
            // the list Failed and leaves its items in place.
            if (e.State == IQResponseType.response)
            {
                this.events.ListClear();
                this.events.SyncState = DataSyncState.Synchronized;
            }
            else
            {
                this.events.SyncState = DataSyncState.Failed;
            }
        }

        public MMKeyValue<int, object> Execute(DeviceOperation operation, DataDoneHandler done, object state)
        {
            switch (operation)
            {
                // Initialize needs no device round trip.
                case DeviceOperation.Initialize:
                    return new CompletedRequest(true, done, state);
                case DeviceOperation.Load:
                    // Load completes at once when the list is already synchronized. Otherwise it
                    // asks the device for the logs.
                    if (this.events.SyncState == DataSyncState.Synchronized)
                    {
                        return new CompletedRequest(true, done, state);
                    }
                    return this.events.Load(done, state);
                case DeviceOperation.Clear:
                    return this.DeleteAllLog(done, state);
                default:
                    // Any other DeviceOperation is rejected.
                    throw new ArgumentOutOfRangeException(string.Empty);
            }
        }

        public MMKeyValue<int, object> Cancel(DeviceOperation operation, DataDoneHandler done, object state)
        {
            return null;
        }

        public DeviceManager Manager
        {
            get { return manager; }
        }

        public XmlChannel Connection
        {
            get { return manager.XmlChannel; }
        }

        public ICallInEventList Events
        {
            get { return events; }
        }

        public DataType DataType
        {
            get { return CallLogDevice.defaultDataType; }
        }

        public MMKeyValue<int, object> HangupIncomingCall(DataDoneHandler done)
        {
            // Sends a hangup call query. No response handler and no caller state are passed.
            return this.Connection.Write(IQPacketType.set, new CallQuery(MediaAction.hangup), done, null);
        }

        /// <summary>
        /// After call in notify add or remove, will notify user
        /// </summary>
        public event CallInNotifyShowEventHandler CallInNotifyShow;
    }
    #endregion

    #region CallInEvents

    partial class CallInEvent : HostDataItem<CallInEvent.Data>, ICallInEvent
    {
        internal partial class Data : HostDataItemDataBase
        {
            public Data() { }
        }
        private CallLogDevice device;
        public CallInEvent(CallLogDevice device)
        {
            this.device = device;
        }
        public CallInEvent(CallLogDevice device, CallLogNode log)
        {
            this.device = device;
            base.dataValue.LoadData(log);
        }
        /// <summary>
        /// Returns null when the Status needs nothing sent. Otherwise the request is sent at once
        /// and also returned to the caller.
        /// </summary>
        public override MMKeyValue<int, object> Flush(SendDataDoneHandler done, object state)
        {
            DataRequest request = CreatePacket(done, state);
            if (request != null)
            {
                MMKeyValue<int, object> ikv = request.Send(this.device.Connection);
            }
            return request;
        }
        /// <summary>
        /// Only Add gets Response_Done. Delete and Update are sent without a response handler.
        /// </summary>
        public DataRequest CreatePacket(SendDataDoneHandler done, object state)
        {
            switch (base.Status)
            {
                case DataItemStatus.Add:
                    return CreatePacket(MediaAction.add, new IQResponseEventHandler(Response_Done), done, state);
                case DataItemStatus.Delete:
                    // A log with DatabaseId 0 was never stored on the device, so the deletion is
                    // only accepted locally, done is called with Failure, and null is returned.
                    if (base.DatabaseId != 0)
                    {
                        return CreatePacket(MediaAction.remove, null, done, state);
                    }
                    else
                    {
                        base.AcceptChanges();
                        if (done != null)
                        {
                            done(this, new SendDataDoneEventArgs(state, this, DataOperationType.Add, 0, string.Empty, DataOperationState.Failure));
                        }
                    }
                    break;
                case DataItemStatus.Update:
                    return CreatePacket(MediaAction.update, null, done, state);
                default:
                    break;
            }
            return null;
        }

        private DataRequest CreatePacket(MediaAction action, IQResponseEventHandler doneHandle, SendDataDoneHandler done, object state)
        {
            // The log data comes from the item's data for the current Status and is wrapped in a
            // CalllogQuery with the given action.
            IQPacket packet = new IQPacket(IQPacketType.set, new CalllogQuery(action, base.dataValue.GetData(base.Status)));
            return new PacketDataRequest(this, packet, doneHandle, done, state);
        }

        /// <summary>
        /// Lazily resolves the number to show. With no ContactId, it matches LogNumber against
        /// contact phone numbers and caches the matched id. If that finds nothing, it looks up the
        /// ContactId directly. A match caches its PhoneNumberData. If nothing resolves, the raw
        /// LogNumber is returned.
        /// </summary>
        public override string LogPhoneNumber
        {
            get
            {
                if (string.IsNullOrEmpty(base.LogPhoneNumber))
                {
                    PhoneNumber pn = null;
                    if (base.ContactId == 0)
                    {
                        pn = this.device.Manager.Contacts.PhoneNumbers.FindByRawNumber(base.LogNumber);
                        if (pn != null)
                        {
                            base.ContactId = pn.DatabaseId;
                        }
                    }
                    if (pn == null)
                    {
                        pn = device.Manager.Contacts.PhoneNumbers.FindById(base.ContactId);
                    }
                    if (pn != null)
                    {
                        base.LogPhoneNumber = pn.PhoneNumberData;
                    }
                }
                if (!string.IsNullOrEmpty(base.LogPhoneNumber))
                {
                    return base.LogPhoneNumber;
                }
                return base.LogNumber;
            }
            set
            {
                base.LogPhoneNumber = value;
            }
        }
    }
    #endregion
}
