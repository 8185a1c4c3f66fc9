using System;
using ZALRELIN.Device;

namespace A
{
    public interface OJL
    {
        DateTime JZ { get; }
        DateTime IZ { get; }
        DateTime HZ { get; }
    }
}
