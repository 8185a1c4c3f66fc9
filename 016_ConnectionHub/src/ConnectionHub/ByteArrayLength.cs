/*
 * Returns an array's length as uint; a null array throws NullReferenceException when Length is
 * read.
 */
using System.Security.Cryptography;
using System.Timers;
using System.Resources;
using ZALRELIN.Device;
using ZALRELIN.Device.Interop;

namespace ConnectionHub
{
    internal sealed class ByteArrayLength
    {

        internal static uint Of(byte[] items)
        {
            return (uint)items.Length;
        }
    }
}
