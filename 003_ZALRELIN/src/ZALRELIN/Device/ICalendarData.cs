namespace ZALRELIN.Device
{
    /// <summary>
    /// Marks a calendar that keeps its data in a record of its own.
    /// </summary>
    public interface ICalendarData
    {
    }
}
