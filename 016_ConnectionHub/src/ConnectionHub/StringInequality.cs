/*
 * Compares two strings with !=, which is ordinal and case-sensitive; two nulls count as equal.
 */
using System;
using System.Security.Cryptography;
using System.Timers;
using System.Resources;
using ZALRELIN.Device;
using ZALRELIN.Device.Interop;

namespace ConnectionHub
{
    internal sealed class StringInequality
    {
        internal static Boolean AreDifferent(string left, string right)
        {
            return left != right;
        }
    }
}
