/*
 * Allocates a new zero-filled byte array of the given length; a negative length throws
 * OverflowException.
 */
using System.Security.Cryptography;
using System.Timers;
using System.Resources;
using ZALRELIN.Device;
using ZALRELIN.Device.Interop;

namespace ConnectionHub
{
    internal sealed class ByteArrayFactory
    {

        internal static byte[] Create(int length)
        {
            return new byte[length];
        }
    }
}
