/*
 * Returns the RuntimeTypeHandle of the interop type WindowsPhoneVenderIds, taken through typeof on
 * each call.
 */
using System;
using System.Security.Cryptography;
using System.Timers;
using System.Resources;
using ZALRELIN.Device;
using ZALRELIN.Device.Interop;


namespace ConnectionHub
{
    internal sealed class WindowsPhoneVendorIdsType
    {
        internal static System.RuntimeTypeHandle Get()
        {
            return typeof(ZALRELIN.Device.Interop.WindowsPhoneVenderIds).TypeHandle;
        }
    }
}
