using System;

namespace ZALRELIN.Device
{
    public interface ICallItem : IDataItem, IMobileItemSync
    {
        string Number { get; }
        TimeSpan Duration { get; }
        int Id { get; set; }
        int ContactId { get; }
        string ContactName { get; }
        string Location { get; }
        bool Read { get; }
        DateTime Time { get; }
        CallType CallType { get; }
    }
}
