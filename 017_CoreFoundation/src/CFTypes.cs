using System;
using System.IO;
using System.Runtime.InteropServices;

namespace CoreFoundation {
    /// <summary>
    /// Base wrapper around one CoreFoundation object reference (CFTypeRef); typeRef is the handle and
    /// Dispose releases one reference.
    /// </summary>
    public class CFType : IDisposable {
        internal nint typeRef;

        public CFType() {
        }

        public CFType(nint handle) {
            typeRef = handle;
        }

        public nint Handle {
            get {
                return typeRef;
            }
        }

        /// <summary>
        /// Copies the bytes of a CFData object out of native memory.
        /// </summary>
        public byte[] GetBytes() {
            int length = CFNative.CFDataGetLength(typeRef);
            byte[] bytes = new byte[length];
            if (length > 0) {
                Marshal.Copy(CFNative.CFDataGetBytePtr(typeRef), bytes, 0, length);
            }
            return bytes;
        }

        public void Dispose() {
            if (typeRef != 0) {
                CFNative.CFRelease(typeRef);
                typeRef = 0;
            }
        }
    }

    /// <summary>
    /// CFString built from a managed string, passed as UTF-8 bytes.
    /// </summary>
    public class CFString : CFType {
        public CFString(string value) {
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(value + "\0");
            typeRef = CFNative.CFStringCreateWithCString(System.IntPtr.Zero, bytes, CFStringEncoding.kCFStringEncodingUTF8);
        }
    }

    /// <summary>
    /// CFNumber holding a 32-bit integer.
    /// </summary>
    public class CFNumber : CFType {
        public CFNumber(int value) {
            nint buffer = Marshal.AllocHGlobal(4);
            try {
                Marshal.WriteInt32(buffer, value);
                typeRef = CFNative.CFNumberCreate(System.IntPtr.Zero, CFNumberType.kCFNumberSInt32Type, buffer);
            } finally {
                Marshal.FreeHGlobal(buffer);
            }
        }

        public enum CFNumberType {
            kCFNumberSInt32Type = 3
        }
    }

    /// <summary>
    /// CFRange: start index and count, in the native field order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CFRange {
        public int Location;
        public int Length;
    }

    /// <summary>
    /// CFUUIDBytes: the sixteen bytes of a UUID, returned by value.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CFUUIDBytes {
        public byte byte0, byte1, byte2, byte3, byte4, byte5, byte6, byte7;
        public byte byte8, byte9, byte10, byte11, byte12, byte13, byte14, byte15;
    }

    /// <summary>
    /// CFStringEncoding.
    /// </summary>
    public enum CFStringEncoding : uint {
        kCFStringEncodingUTF8 = 0x08000100
    }

    /// <summary>
    /// CFPropertyListFormat, passed through to and from the native calls.
    /// </summary>
    public enum CFPropertyListFormat {
    }

    /// <summary>
    /// The result code of CFRunLoopRunInMode.
    /// </summary>
    public enum CFRunLoopRunResult {
    }

    internal sealed class CFStringHandle {
        internal static nint Of(CFString value) {
            return value.Handle;
        }
    }

    internal sealed class IntPtrArrayLength {
        internal static int Of(nint[] values) {
            return values.Length;
        }
    }

    internal sealed class StringArrayLength {
        internal static int Of(string[] values) {
            return values.Length;
        }
    }

    internal sealed class IntPtrArrayFactory {
        internal static nint[] Create(int length) {
            return new nint[length];
        }
    }

    internal sealed class IntPtrInequality {
        internal static bool AreDifferent(nint left, nint right) {
            return left != right;
        }
    }

    internal sealed class IntPtrEquality {
        internal static bool AreEqual(nint left, nint right) {
            return left == right;
        }
    }

    internal sealed class PlistDataLog {
        /// <summary>
        /// Logs the size of the property-list data copied out of CoreFoundation.
        /// </summary>
        internal static void Write(byte[] bytes) {
            Utilities.VPK.I("CFDictionary plist data: " + bytes.Length + " bytes", Utilities.UPK.Debug);
        }
    }

    /// <summary>
    /// Stands where the assembly's string-table decoder was. The table is an obfuscated resource
    /// and stays encoded (project rule): nothing here decodes it, so StringTable cannot be read.
    /// </summary>
    internal sealed class ETC {
        internal static byte[] I(long key, Stream stream) {
            throw new NotSupportedException("The string table is not decoded.");
        }
    }
}
