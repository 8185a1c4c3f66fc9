/*
 * Casts an object to VVD directly; null passes through, other types throw InvalidCastException.
 */
using System.Security.Cryptography;
using System.Timers;
using System.Resources;
using ZALRELIN.Device;
using ZALRELIN.Device.Interop;

namespace ConnectionHub
{
    internal sealed class VvdCast
    {
        internal static VVD From(object value)
        {
            return (VVD)value;
        }

    }
}
