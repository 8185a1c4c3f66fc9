/*
 * Shared static object field that holds null until some code assigns it.
 */
using System.Security.Cryptography;
using System.Timers;
using System.Resources;
using ZALRELIN.Device;
using ZALRELIN.Device.Interop;

namespace ConnectionHub
{
    internal sealed class DefaultObject
    {
        internal static object Value;
    }
}
