using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using ZALRELIN.Device;

namespace A
{
    public interface NZH
    {
        CAI I();
        void RemoveAt(int index);
        CAI this[int index] { get; }
        CAI get_SN(int index);
    }
}
