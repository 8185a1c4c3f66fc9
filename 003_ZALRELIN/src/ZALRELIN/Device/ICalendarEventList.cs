using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace ZALRELIN.Device
{
    public interface ICalendarEventList : IEnumerable<ICalendarEvent>
    {
        int Count { get; }
        void RemoveAt(int index);
        ICalendarEvent this[int index] { get; }
        ICalendarEvent Find(int id);
    }
}
