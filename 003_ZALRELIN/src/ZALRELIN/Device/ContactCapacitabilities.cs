namespace ZALRELIN.Device
{
    /// <summary>
    /// What a device supports for contacts.
    /// </summary>
    [System.Flags]
    public enum ContactCapacitabilities
    {
        Grouping = 1,
        Querying = 2,
        Sending = 4,
        Receiving = 8,
        All = 16,
        Clear = 32,
        Count = 64,
        CountByCategory = 128,
        HasTeleName = 256,
        Add = 512,
        AddCustomProperties = 1024,
        CustomLabels = 2048,
        Photos = 4096,
        Groups = 8192,
        NickName = 16384,
        Notes = 32768,
    }
}
