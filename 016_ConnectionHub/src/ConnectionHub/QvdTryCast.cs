/*
 * Returns the object as QVD through an as-cast, null when it is not one.
 */
using System.Security.Cryptography;
using System.Timers;
using System.Resources;
using ZALRELIN.Device;
using ZALRELIN.Device.Interop;

namespace ConnectionHub
{
    internal sealed class QvdTryCast
    {
        internal static QVD From(object value)
        {
            return value as QVD;
        }
    }
}
