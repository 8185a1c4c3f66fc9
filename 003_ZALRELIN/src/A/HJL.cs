using System;
using ZALRELIN.Device;

namespace A
{
    public interface HJL
    {
        AJL UB { get; }
        DateTime HZ { get; set; }
        DateTime IZ { get; set; }
        string SG { get; }
        string BE { get; }
        DateTime JZ { get; set; }
    }
}
