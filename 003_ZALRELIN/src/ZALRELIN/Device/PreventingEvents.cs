namespace ZALRELIN.Device
{
    /// <summary>
    /// Device events that are held back while a connection runs.
    /// </summary>
    [System.Flags]
    public enum PreventingEvents
    {
        None = 0,
        DeviceArrived = 1,
        DeviceRemoved = 2,
        DeviceDetached = 4,
        DeviceReconnecting = 8,
        DeviceReset = 16,
        DeviceDFUModeChanged = 32,
        Register = 64,
        Unregister = 128,
        CfgManager = 512,
        All = 2048,
        Connected = 4096,
        Disconnected = 8192,
        BeginConnected = 16384,
        EndConnected = 32768,
        ConnectStep = 65536,
        ConnectStepCritical = 131072,
        Plugged = 262144,
        Losted = 524288,
        OnLost = 1048576,
        // Members only other versions' files name.
        Enum = 256, Helper = 1024,
    }
}
