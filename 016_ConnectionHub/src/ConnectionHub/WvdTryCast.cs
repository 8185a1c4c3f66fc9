/*
 * Returns the object as WVD via an as-cast, or null when it is not one.
 */
using System.Security.Cryptography;
using System.Timers;
using System.Resources;
using ZALRELIN.Device;
using ZALRELIN.Device.Interop;

namespace ConnectionHub
{
    internal sealed class WvdTryCast
    {
        internal static WVD From(object value)
        {

            return value as WVD;
        }
    }
}
