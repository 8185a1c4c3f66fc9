using System;
using ZALRELIN.Device;

namespace A
{
    public interface QVD : System.IDisposable
    {
    }
}
