/*
 * Static MemoryStream that DecodeCore takes as its starting result; null until assigned.
 */
using System.IO;
using System.Security.Cryptography;
using System.Timers;
using System.Resources;
using ZALRELIN.Device;
using ZALRELIN.Device.Interop;

namespace ConnectionHub
{
    internal sealed class DefaultStream
    {
        internal static MemoryStream Value;
    }
}
