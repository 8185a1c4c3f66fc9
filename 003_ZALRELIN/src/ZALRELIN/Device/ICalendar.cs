namespace ZALRELIN.Device
{
    public interface ICalendar
    {
        int Id { get; }
        string Title { get; }
        string AccountName { get; }
        string AccountType { get; }
    }
}
