using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using ZALRELIN.Device;

namespace A
{
    public interface LZH
    {
        PZH I();
        void RemoveAt(int index);
        PZH get_SN(int index);
        PZH OD(int id);
        PZH this[int index] { get; }
    }
}
