using System;
using System.Collections;
using System.Drawing;
using System.IO;

namespace ZALRELIN.Device
{
    public interface IMediaCapacitability
    {
        MediaCapacitability Capacitabilities { get; }
        string[] SupportFileExtensions { get; }
        IEncodeParams EncodeParams { get; }
    }
}
