using System;
using System.Collections;
using System.Drawing;
using System.IO;

namespace ZALRELIN.Device
{
    public interface IMobileResManager
    {
        IAsyncTask ClearAll(SyncCompletedHandler callback, object userState);
    }
}
