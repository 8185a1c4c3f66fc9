namespace ZALRELIN.Device
{
    /// <summary>
    /// Kind of a call log entry.
    /// </summary>
    public enum CallType
    {
        Unknown = 0,
        Outgoing = 1,
        Incoming = 2,
        Missed = 3,
        Receiver = 4,
        ConnectIn = 5,
        UndialOut = 6,
        UnConnectIn = 7,
        ConnectOut = 8,
        Rejected = 9,
        OutgoingConnected = 10,
        IncomingConnected = 11,
        OutgoingUnanswerd = 12,
        IncomingMissed = 13,
        Cancelled = 14,
        AllType = 15,
        MissType = 16,
        inType = 17,
        outType = 18,
        CALLIN_ACCEPTED = 19,
        CALLIN_REJECT = 20,
        CALLOUT_CONNECTED = 21,
        CALLOUT_UNCONNECTED = 22,
        Unknow = 23,
    }
}
