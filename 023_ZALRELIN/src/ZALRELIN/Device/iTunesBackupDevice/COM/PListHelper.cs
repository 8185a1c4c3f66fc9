using System;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.iTunesBackupDevice.COM
{
    /// <summary>
    /// Property-list conversion, read with the managed property list library (plist-cil through
    /// ZALRELIN.Serialization).
    /// </summary>
    class PListHelper
    {
        /// <summary>
        /// A binary or XML property list as XML; false (and null) for a null buffer.
        /// </summary>
        public static Boolean Plist2XML(byte[] plistBuffer, out byte[] xmlBuffer)
        {
            if (plistBuffer == null)
            {
                xmlBuffer = null;
                return false;
            }
            xmlBuffer = NSPropertyList.FromData(plistBuffer).GetBytes(NSPropertyListFormat.Xml);
            return true;
        }
    }
}
