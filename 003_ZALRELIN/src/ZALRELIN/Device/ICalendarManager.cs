namespace ZALRELIN.Device
{
    public interface ICalendarManager
    {
        ICalendarEventList Events { get; }
        ICalendarList Calendars { get; }
        SyncState SyncState { get; }
        IAsyncTask Load(SyncCompletedHandler completed, object userState);
        IAsyncTask ClearAll(SyncCompletedHandler callback, object userState);
    }
}
