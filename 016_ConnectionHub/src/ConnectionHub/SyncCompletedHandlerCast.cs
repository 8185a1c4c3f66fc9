/*
 * Casts an object to SyncCompletedHandler directly, throwing InvalidCastException when the value
 * has another type.
 */
using System;
using System.Security.Cryptography;
using System.Timers;
using System.Resources;
using ZALRELIN.Device;
using ZALRELIN.Device.Interop;

namespace ConnectionHub
{
    internal sealed class SyncCompletedHandlerCast
    {

        internal static SyncCompletedHandler From(Object value)
        {

            return (SyncCompletedHandler)value;

        }


    }
}
