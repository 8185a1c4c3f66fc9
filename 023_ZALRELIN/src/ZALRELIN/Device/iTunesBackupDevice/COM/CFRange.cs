/*
 * Pairs a start Location with a Length as two Int32 fields.
 */
using System;

namespace ZALRELIN.Device.iTunesBackupDevice.COM
{
    public struct CFRange
    {
        public Int32 Location;
        public Int32 Length;
        public CFRange(Int32 l, Int32 len)
        {
            Location = l;
            Length = len;
        }
    }
}
