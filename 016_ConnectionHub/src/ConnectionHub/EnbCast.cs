/*
 * Casts an object to ENB directly, throwing InvalidCastException when the value has another type.
 */
using System.Security.Cryptography;
using System.Timers;
using System.Resources;
using ZALRELIN.Device;
using ZALRELIN.Device.Interop;


namespace ConnectionHub
{
    internal sealed class EnbCast
    {
        internal static ENB From(object value)
        {
            return (ENB)value;
        }
    }
}
