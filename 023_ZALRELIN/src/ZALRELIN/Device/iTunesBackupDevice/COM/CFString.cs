/*
 * Wraps a Core Foundation string reference. A managed string is encoded as UTF-8 with a
 * terminating zero byte and passed to CFLibrary to create the native string; implicit conversions
 * run to and from IntPtr and string.
 */
using System;
using System.Text;

namespace ZALRELIN.Device.iTunesBackupDevice.COM
{
    public sealed class CFString : CFType
    {
        public CFString()
        {
        }

        public CFString(string str)
        {
            byte[] utf8 = System.Text.Encoding.UTF8.GetBytes(str);
            // The one extra byte stays zero, so the native call receives a NUL-terminated buffer;
            // "ab" gives 2 UTF-8 bytes and a 3-byte array. A null str throws from GetBytes.
            byte[] bytes = new byte[utf8.Length + 1];
            Array.Copy(utf8, bytes, utf8.Length);
            typeRef = CFLibrary.CFStringCreateWithCString(IntPtr.Zero, bytes, CFStringEncoding.UTF8);
        }

        public CFString(IntPtr myHandle)
            : base(myHandle)
        {
        }

        public bool isString()
        {
            return CFLibrary.CFGetTypeID(typeRef) == 7;
        }

        public static implicit operator CFString(IntPtr value)
        {
            return new CFString(value);
        }

        public static implicit operator IntPtr(CFString value)
        {
            return value.typeRef;
        }

        public static implicit operator string(CFString value)
        {
            return value.ToString();
        }

        /// <summary>
        /// Each implicit conversion from a managed string creates a new native string.
        /// </summary>
        public static implicit operator CFString(string value)
        {
            return new CFString(value);
        }        
    }
}
