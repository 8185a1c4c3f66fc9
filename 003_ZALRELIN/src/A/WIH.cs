using System;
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
