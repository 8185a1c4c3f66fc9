using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using ZALRELIN.Device;

namespace A
{
    public interface QJK
    {
        int SyncVersion { get; }
    }
}
