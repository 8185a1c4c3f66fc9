using System;
using System.Collections;
using System.Drawing;
using System.IO;

namespace ZALRELIN.Device
{
    public interface ICalendarReminderItem
    {
        int Id { get; }
        long Minutes { get; }
    }
}
