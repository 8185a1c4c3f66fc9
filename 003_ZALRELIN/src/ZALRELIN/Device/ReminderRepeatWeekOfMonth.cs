namespace ZALRELIN.Device
{
    /// <summary>
    /// Which week of the month a reminder repeats in.
    /// </summary>
    public enum ReminderRepeatWeekOfMonth
    {
    }
}
