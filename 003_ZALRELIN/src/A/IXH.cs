using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using ZALRELIN.Device;

namespace A
{
    public interface IXH
    {
        MediaType PB { get; }
        long QB { get; }
    }
}
