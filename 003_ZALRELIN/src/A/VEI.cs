using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using ZALRELIN.Device;

namespace A
{
    public interface VEI
    {
        WEI UQ { get; }
        WEI VQ { get; }
        WEI DD { get; }
    }
}
