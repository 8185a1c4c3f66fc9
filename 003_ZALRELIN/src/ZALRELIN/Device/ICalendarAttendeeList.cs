using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface ICalendarAttendeeList : IEnumerable<ICalendarAttendeeItem>
    {
        int Count { get; }
        ICalendarAttendeeItem Find(int id);
        void RemoveAt(int index);
        ICalendarAttendeeItem this[int index] { get; }
    }
}
