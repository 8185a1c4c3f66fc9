namespace A
{
    /// <summary>
    /// The state of an IDeviceItem item against its stored copy (the obfuscated form of
    /// ZALRELIN.Device.DataItemState), with the names its users read.
    /// </summary>
    [System.Flags]
    public enum IWH
    {
        None = 0,
        I = 1 << 0,
        Z = 1 << 1,
        AB = 1 << 2,
        Detached = 1 << 3,
        Unchanged = 1 << 4,
        Added = 1 << 5,
        Deleted = 1 << 6,
        Modified = 1 << 7,
        ZD = 1 << 8,
        ABI = 1 << 9,
        BBI = 1 << 10,
        CBI = 1 << 11,
        JV = 1 << 12,
        Delete = 1 << 13,
        Add = 1 << 14,
        Update = 1 << 15,
        Modify = 1 << 16,
        Save = 1 << 17,
        Synced = 1 << 18,
        Loaded = 1 << 19,
        Recovering = 1 << 20,
        B = 1 << 21,
        C = 1 << 22,
        BK = 1 << 23,
        KK = 1 << 24,
        USB = 1 << 25,
        TRACK = 1 << 26,
        Device = 1 << 27,
        Default = 1 << 28,
    }
}
