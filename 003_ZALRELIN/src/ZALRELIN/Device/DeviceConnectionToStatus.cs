namespace ZALRELIN.Device
{
    /// <summary>
    /// How far a connection is taken.
    /// </summary>
    public enum DeviceConnectionToStatus
    {
        Ready = 0,
        Connected = 1,
        FullyConnected = 2,
        Debuggee = 3,
        Running = Debuggee,
    }
}
