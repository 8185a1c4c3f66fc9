/*
 * Returns the object as VVD via an as-cast, null when it is not one.
 */
using System.Security.Cryptography;
using System.Timers;
using System.Resources;
using ZALRELIN.Device;
using ZALRELIN.Device.Interop;

namespace ConnectionHub
{
    internal sealed class VvdTryCast
    {
        internal static VVD From(object value)
        {

            return value as VVD;
        }


    }
}
