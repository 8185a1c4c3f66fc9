/*
 * Returns the object as LVD via an as-cast, or null when it is not one.
 */
using System.Security.Cryptography;
using System.Timers;
using System.Resources;
using ZALRELIN.Device;
using ZALRELIN.Device.Interop;

namespace ConnectionHub
{
    internal sealed class LvdTryCast
    {


        internal static LVD From(object value)
        {
            return value as LVD;
        }
    }
}
