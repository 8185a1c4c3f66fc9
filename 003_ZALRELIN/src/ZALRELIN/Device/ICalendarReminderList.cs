using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface ICalendarReminderList : IEnumerable<ICalendarReminderItem>
    {
        int Count { get; }
        ICalendarReminderItem Find(int id);
        void RemoveAt(int index);
        ICalendarReminderItem this[int index] { get; }
        ICalendarReminderItem Add(long minutes);
    }
}
