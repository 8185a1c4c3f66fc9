/*
 * Static ENB returned by PeerIdCollection finds on no match; default until assigned.
 */
using System.Security.Cryptography;
using System.Timers;
using System.Resources;
using ZALRELIN.Device;
using ZALRELIN.Device.Interop;

namespace ConnectionHub
{
    internal sealed class DefaultPeerId
    {
        internal static ENB Value;
    }
}
