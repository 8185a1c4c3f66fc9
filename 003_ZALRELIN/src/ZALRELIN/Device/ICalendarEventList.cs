using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface ICalendarEventList : IEnumerable<ICalendarEvent>
    {
        int Count { get; }
        void RemoveAt(int index);
        ICalendarEvent this[int index] { get; }
        ICalendarEvent Find(int id);
        ICalendarEvent Add();
    }
}
