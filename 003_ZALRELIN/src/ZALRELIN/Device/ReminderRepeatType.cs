namespace ZALRELIN.Device
{
    /// <summary>
    /// How a reminder repeats.
    /// </summary>
    public enum ReminderRepeatType
    {
    }
}
