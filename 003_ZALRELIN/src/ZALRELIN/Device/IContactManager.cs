namespace ZALRELIN.Device
{
    public interface IContactManager : IMobileReadSync, IMobileClearAll
    {
        IContactAccountList Accounts { get; }
        IContactGroupList Groups { get; }
        IContactList Contacts { get; }
        IContactPropertyLabelList Labels { get; }
        ContactCapacitabilities Capacitabibities { get; }
    }
}
