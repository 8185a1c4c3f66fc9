using System;
using CoreFoundation;

namespace ZALRELIN.Apple.CoreFoundation
{
    /// <summary>
    /// A constant CFUUID given by its sixteen bytes, as the IOKit headers define their plug-in
    /// type and interface ids. The CoreFoundation object is made (once, by CoreFoundation) when
    /// Handle is first read.
    /// </summary>
    public class CFUUID
    {
        private readonly byte[] bytes;

        public CFUUID(params byte[] bytes)
        {
            this.bytes = bytes;
        }

        public IntPtr Handle
        {
            get
            {
                return CFNative.CFUUIDGetConstantUUIDWithBytes(IntPtr.Zero, bytes[0], bytes[1], bytes[2], bytes[3], bytes[4], bytes[5], bytes[6], bytes[7],
                    bytes[8], bytes[9], bytes[10], bytes[11], bytes[12], bytes[13], bytes[14], bytes[15]);
            }
        }

        public byte[] GetBytes()
        {
            return (byte[])bytes.Clone();
        }
    }
}
