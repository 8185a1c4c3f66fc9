/*
 * Data shapes for call logs. CalllogContent wraps the array of CalllogRecord entries, and each
 * entry holds one call's number, time, duration, type, contact link and read flag.
 */
using System;
using System.Reflection;

using Newtonsoft.Json;

namespace ZALRELIN.Device.WinPhone.Serialization {
    #region CalllogRecord
    [Obfuscation]
    internal class CalllogContent {
        public CalllogRecord[] Calllog;
    }

    [Obfuscation]
    internal class CalllogRecord : DataRecord {
        public int Id;
        public String Number;
        public DateTime Time;
        public double Duration;
        public CallType CallType;
        public int ContactId;
        public String ContactName;
        public String Location;
        public bool Read;
    }
    #endregion
}
