namespace ZALRELIN.Device
{
    /// <summary>
    /// What a device supports for the call log.
    /// </summary>
    [System.Flags]
    public enum CallCapacitabilities
    {
        None = 0,
    }
}
