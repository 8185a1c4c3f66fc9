using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace ZALRELIN.Device
{
    public interface ICalendarList : IEnumerable<ICalendar>
    {
        int Count { get; }
        void RemoveAt(int index);
        ICalendar this[int index] { get; }
    }
}
