/*
 * Static byte array that GetPublicKeyToken returns when no token exists; null until assigned.
 */
using System.Security.Cryptography;
using System.Timers;
using System.Resources;
using ZALRELIN.Device;
using ZALRELIN.Device.Interop;

namespace ConnectionHub
{
    internal sealed class DefaultBytes
    {
        internal static byte[] Value;
    }
}
