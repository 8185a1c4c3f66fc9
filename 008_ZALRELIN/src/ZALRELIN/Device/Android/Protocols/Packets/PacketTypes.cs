namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// The type attribute of an outgoing iq packet.
    /// </summary>
    public enum IQPacketType
    {
        get,
        set
    }

    /// <summary>
    /// The type attribute of an iq reply, plus the two states the client gives a request that got
    /// no reply (timeout, cancelled).
    /// </summary>
    public enum IQResponseType
    {
        response,
        error,
        timeout,
        cancelled
    }

    /// <summary>
    /// The msgType attribute of an outgoing msg packet.
    /// </summary>
    public enum MsgPacketType
    {
        chat
    }

    /// <summary>
    /// The msgType attribute of a msg reply, plus the two states the client gives a message that
    /// got no reply (timeout, cancelled).
    /// </summary>
    public enum MsgResponseType
    {
        notify,
        error,
        timeout,
        cancelled
    }

    /// <summary>
    /// The action element of a query: what the device-side service is asked to do.
    /// </summary>
    public enum MediaAction
    {
        none,
        read,
        add,
        update,
        remove,
        sync,
        batch,
        exist,
        prop,
        thumbnail,
        screen,
        hangup,
        app,
        runningapp,
        smsapp,
        bootapp,
        clearappdata
    }

    /// <summary>
    /// Where an app is installed; 0 (no location element) leaves the choice to the device.
    /// </summary>
    public enum AppInstallLocation
    {
    }

    /// <summary>
    /// Repeat days of an alarm.
    /// </summary>
    public enum AlarmRepeatType
    {
    }

    /// <summary>
    /// The ns attribute of the queries, one per data area of the device-side service.
    /// </summary>
    public static class Query
    {
        public const string AppInfo = "appinfo";
        public const string Calendar = "calendar";
        public const string CalendarEvent = "calendarevent";
    }

    /// <summary>
    /// A finished or running iq request.
    /// </summary>
    public interface IIQAsyncResult : IAsyncTask
    {
    }

    public delegate void IQResponseEventHandler(object sender, IQResponseEventArgs e);

    public delegate void MsgResponseEventHandler(object sender, MsgResponseEventArgs e);
}
