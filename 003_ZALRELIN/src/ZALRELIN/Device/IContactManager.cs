namespace ZALRELIN.Device
{
    public interface IContactManager
    {
        IContactAccountList Accounts { get; }
        IContactGroupList Groups { get; }
        IContactList Contacts { get; }
        IContactPropertyLabelList Labels { get; }
        ContactCapacitabilities Capacitabibities { get; }
        SyncState SyncState { get; }
        IAsyncTask Load(SyncCompletedHandler callback, object userState);
    }
}
