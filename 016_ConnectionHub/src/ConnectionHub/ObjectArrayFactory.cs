/*
 * Allocates a new object array of the given length with every slot null; negative lengths throw
 * OverflowException.
 */
using System.Security.Cryptography;
using System.Timers;
using System.Resources;
using ZALRELIN.Device;
using ZALRELIN.Device.Interop;


namespace ConnectionHub
{
    internal sealed class ObjectArrayFactory
    {
        internal static object[] Create(int length)
        {
            return new object[length];
        }
    }
}
