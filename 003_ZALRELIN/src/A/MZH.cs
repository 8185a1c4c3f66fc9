using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using ZALRELIN.Device;

namespace A
{
    public interface MZH
    {
        void RemoveAt(int index);
        BAI this[ int index ] { get; }
        BAI get_SN(int index);
        BAI OD(int id);
    }
}
