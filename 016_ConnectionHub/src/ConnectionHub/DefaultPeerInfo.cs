/*
 * Static LVD returned by PeerInfoCollection finds on no match; null until assigned.
 */
using System.Security.Cryptography;
using System.Timers;
using System.Resources;
using ZALRELIN.Device;
using ZALRELIN.Device.Interop;

namespace ConnectionHub
{
    internal sealed class DefaultPeerInfo
    {
        internal static LVD Value;

    }
}
