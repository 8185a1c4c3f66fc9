namespace ZALRELIN.Device
{
    /// <summary>
    /// Priority of a reminder.
    /// </summary>
    public enum ReminderPriorityLevel
    {
    }
}
