namespace ZALRELIN.Device
{
    /// <summary>
    /// Marks a calendar event that keeps its data in a record of its own.
    /// </summary>
    public interface ICalendarEventData
    {
    }
}
