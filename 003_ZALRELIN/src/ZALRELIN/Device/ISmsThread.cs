using System;

namespace ZALRELIN.Device
{
    public interface ISmsThread : IMobileItemSync
    {
        ISmsItemList Items { get; }
        string[] Numbers { get; }
        string DisplayName { get; }
        string Snippet { get; }
        bool AllRead { get; }
        int MessageCount { get; }
        int UnReadCount { get; }
        DateTime Time { get; }
        int Id { get; }
    }
}
