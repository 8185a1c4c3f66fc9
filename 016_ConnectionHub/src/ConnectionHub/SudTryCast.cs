/*
 * Returns the object as SUD via an as-cast, or null when it is not one.
 */
using System.Security.Cryptography;
using System.Timers;
using System.Resources;
using ZALRELIN.Device;
using ZALRELIN.Device.Interop;

namespace ConnectionHub
{
    internal sealed class SudTryCast
    {


        internal static SUD From(object value)
        {
            return value as SUD;
        }
    }
}
