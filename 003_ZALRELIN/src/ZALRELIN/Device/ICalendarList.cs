using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface ICalendarList : IEnumerable<ICalendar>
    {
        int Count { get; }
        void RemoveAt(int index);
        ICalendar this[int index] { get; }
        ICalendar Find(int id);
        ICalendar Add();
    }
}
