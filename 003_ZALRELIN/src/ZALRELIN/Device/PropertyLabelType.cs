namespace ZALRELIN.Device
{
    /// <summary>
    /// Which contact field a property label belongs to.
    /// </summary>
    [System.Flags]
    public enum PropertyLabelType
    {
        None = 0,
        Phone = 1,
        Email = 2,
        IM = 4,
        Event = 8,
        Address = 16,
        Relation = 32,
        Web = 64,
        PhoneNumber = 128,
        Da = 256,
        Ringtone = 512,
        Other = 1024,
        Title = 2048,
        All = 4096,
        IMType = 8192,
        Date = 16384,
        Street = 32768,
        Organization = 65536,
        Website = 131072,
        Sip = 262144,
    }
}
