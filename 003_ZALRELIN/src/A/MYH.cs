using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using ZALRELIN.Device;

namespace A
{
    public interface MYH
    {
        AGK AB(SyncCompletedHandler handler, object state);
    }
}
