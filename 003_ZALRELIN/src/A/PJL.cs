using System;
using ZALRELIN.Device;

namespace A
{
    public interface PJL
    {
        RJL QE { get; }
        AJL IAB { get; }
        DateTime HZ { get; set; }
        DateTime IZ { get; set; }
        string SG { get; }
        NJL KZ { get; }
    }
}
