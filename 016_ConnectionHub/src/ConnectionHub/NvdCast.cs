/*
 * Casts an object to NVD directly, throwing InvalidCastException when the value is some other
 * type.
 */
using System;
using System.Security.Cryptography;
using System.Timers;
using System.Resources;
using ZALRELIN.Device;
using ZALRELIN.Device.Interop;

namespace ConnectionHub
{
    internal sealed class NvdCast
    {


        internal static NVD From(Object value)
        {


            return (NVD)value;
        }

    }
}
