using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using ZALRELIN.Device;

namespace A
{
    public interface IEI
    {
        void Clear();
        bool RN(HEI I);
        void RemoveAt(int I);
        HEI get_SN(int I);
    }
}
