/*
 * Subtracts right from left, so the TimeSpan is negative when left is earlier; DateTime Kind is
 * not considered.
 */
using System;
using System.Security.Cryptography;
using System.Timers;
using System.Resources;
using ZALRELIN.Device;
using ZALRELIN.Device.Interop;

namespace ConnectionHub
{
    internal sealed class DateTimeDifference
    {


        internal static System.TimeSpan Between(System.DateTime left, System.DateTime right)
        {


            return left - right;
        }
    }
}
