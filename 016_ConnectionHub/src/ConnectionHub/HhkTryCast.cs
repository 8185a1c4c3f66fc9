/*
 * Returns the object as HHK through an as-cast, giving null instead of throwing on a mismatch.
 */
using System;
using System.Security.Cryptography;
using System.Timers;
using System.Resources;
using ZALRELIN.Device;
using ZALRELIN.Device.Interop;

namespace ConnectionHub
{
    internal sealed class HhkTryCast
    {
        internal static HHK From(Object value)
        {

            return value as HHK;

        }
    }
}
