using System;
using System.Collections;
using System.Drawing;
using System.IO;

namespace ZALRELIN.Device
{
    public interface ISmsManager
    {
        ISmsThreadList Threads { get; }
        ISmsItemList AllSms { get; }
        int SMSCount { get; }
    }
}
