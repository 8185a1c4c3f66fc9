/*
 * Shared static System.Timers.Timer field that holds null until some code assigns it.
 */
using System.Security.Cryptography;
using System.Threading;
using System.Timers;
using System.Resources;
using ZALRELIN.Device;
using ZALRELIN.Device.Interop;

namespace ConnectionHub
{
    internal sealed class DefaultTimer
    {
        internal static System.Timers.Timer Value;

    }
}
