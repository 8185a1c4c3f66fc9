namespace ZALRELIN.Device
{
    /// <summary>
    /// Where an item is stored on the device.
    /// </summary>
    public enum StoreMedium
    {
        Unknown = 0,
        Phone = 1,
        Card = 2,
        ExternalCard = 3,
        Memory = 4,
        Device = 5,
        Music = 6,
        Auto = 7,
        Flash = 8,
        SD = 9,
        Internal = 10,
        SlotIndex0 = 11,
        NonRemovableDisk = 12,
        External = 13,
        Local = 14,
        SDCard = 15,
        Jails = 16,
        MemoryCard = 17,
        Fixed = 18,
        ExternalMedium_SD = 19,
        HardDisk = 20,
        All = 21,
    }
}
