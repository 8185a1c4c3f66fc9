using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using ZALRELIN.Device;

namespace A
{
    public interface WIH
    {
        long SC { get; }
        DateTime PC { get; }
        DateTime BD { get; }
    }
}
