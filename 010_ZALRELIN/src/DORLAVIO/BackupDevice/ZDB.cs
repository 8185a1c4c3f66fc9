/*
 * A serialized call log entry holding the number, time, duration, CallKind, linked contact id and
 * name, location and read flag; the call log database holds an array of these.
 */
using System;

using ZALRELIN.Device;

namespace DORLAVIO.BackupDevice
{
    /// <summary>
    /// Calllog serializable data
    /// </summary>
    internal class ZDB : HTB
    {
        public int Id;
        public string Number;
        public DateTime Time;
        public double Duration;
        public CallKind CallType;
        public int ContactId;
        public string ContactName;
        public string Location;
        public bool Read;
    }
}
