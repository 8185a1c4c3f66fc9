namespace ZALRELIN.Device
{
    public interface ICalendarAttendeeItem
    {
        int Id { get; }
        string Name { get; }
        string Email { get; }
    }
}
