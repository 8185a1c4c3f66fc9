namespace ZALRELIN.Device
{
    public interface ICalendarReminderItem
    {
        int Id { get; }
        long Minutes { get; }
    }
}
