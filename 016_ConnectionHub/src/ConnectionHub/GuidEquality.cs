/*
 * Compares two Guids with the == operator, which is true only when all 16 bytes are equal.
 */
using System;
using System.Security.Cryptography;
using System.Timers;
using System.Resources;
using System.Runtime.InteropServices;
using ZALRELIN.Device;
using ZALRELIN.Device.Interop;

namespace ConnectionHub
{
    internal sealed class GuidEquality
    {
        internal static Boolean AreEqual(System.Guid left, System.Guid right)
        {

            return left == right;
        }
    }
}
