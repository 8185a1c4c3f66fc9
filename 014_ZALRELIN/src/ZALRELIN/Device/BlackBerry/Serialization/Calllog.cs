/*
 * Declares the shape of serialized call log data. A content wrapper holds an array of records, and
 * each record has the call's number, time, duration, type, linked contact and read flag.
 */
using System;
using System.Xml.Serialization;
using System.Reflection;

namespace ZALRELIN.Device.BlackBerry.Serialization
{
    [Obfuscation]
    internal class CalllogContent
    {
        public CalllogRecord[] Calllog;
    }

    [Obfuscation]
    internal class CalllogRecord : DataRecord
    {
        public int Id;
        public string Number;
        public DateTime Time;
        public double Duration;
        public CallType CallType;
        public int ContactId;
        public string ContactName;
        public bool Read;
    }
}
