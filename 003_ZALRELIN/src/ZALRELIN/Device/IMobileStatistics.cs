using System;
using System.Collections;
using System.Drawing;
using System.IO;

namespace ZALRELIN.Device
{
    public interface IMobileStatistics
    {
        IAsyncTask LoadStat(SyncCompletedHandler completed, object userState);
        IStatItem StatItem { get; }
    }
}
