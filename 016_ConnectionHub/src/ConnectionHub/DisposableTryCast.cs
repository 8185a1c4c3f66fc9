/*
 * Returns the object as IDisposable, or null when it is null or does not implement IDisposable;
 * never throws.
 */
using System;
using System.Security.Cryptography;
using System.Timers;
using System.Resources;
using ZALRELIN.Device;
using ZALRELIN.Device.Interop;


namespace ConnectionHub
{
    internal sealed class DisposableTryCast
    {
        internal static IDisposable From(object value)
        {
            return value as IDisposable;
        }
    }
}
