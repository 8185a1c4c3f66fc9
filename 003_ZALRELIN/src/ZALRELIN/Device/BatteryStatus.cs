namespace ZALRELIN.Device
{
    /// <summary>
    /// Charging state of the device battery.
    /// </summary>
    public enum BatteryStatus
    {
        Unknown = 0,
        Charging = 1,
        Discharging = 2,
        Full = 3,
    }
}
