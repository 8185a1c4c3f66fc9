/*
 * Wraps CoreFoundation arrays, dictionaries, data blobs and raw int pointers as CFType subclasses
 * that each hold a native handle in the inherited typeRef field and forward every operation to the
 * CFNative P/Invoke bindings. CFNative's static constructor runs on first use of the class. It
 * opens a library whose path comes from StringTable, then uses dlsym to fill three constant values
 * and the array and dictionary callback-table pointers that the container constructors pass to
 * CoreFoundation. StringTable loads one embedded resource through ETC.I and returns
 * length-prefixed UTF-16 strings by byte offset. Methods that take .NET strings build a temporary
 * CFString and pass its handle through CFStringHandle.Of.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Utilities;
using System.Reflection;

namespace CoreFoundation {
    /// <summary>
    /// Growable CoreFoundation array whose elements are stored as native handles taken from CFType
    /// wrappers or from temporary CFStrings.
    /// </summary>
    public class CFMutableArray : CFType {
        public CFMutableArray(nint handle) : base(handle) {
        }

        /// <summary>
        /// The literal 0 is an int, so overload resolution prefers the int capacity constructor
        /// over the nint handle constructor. This creates a new native array with capacity 0, which
        /// CoreFoundation treats as having no fixed maximum size.
        /// </summary>
        public CFMutableArray() : this(0) {
        }

        public CFMutableArray(int capacity) {
            // A zero allocator selects the default allocator. Reading CFNative.ArrayCallBacks
            // triggers CFNative's static constructor first. If that constructor could not open its
            // library, the pointer is still zero at this point.
            typeRef = CFNative.CFArrayCreateMutable(System.IntPtr.Zero, capacity, CFNative.ArrayCallBacks);
        }

        public int Count {
            get {
                // The count is queried from the native array on every read and is not cached, so
                // it reflects additions and clears made through any wrapper that shares the same
                // handle.
                return CFNative.CFArrayGetCount(typeRef);
            }
        }

        public void Add(CFType value) {
            CFNative.CFArrayAppendValue(typeRef, value.Handle);
        }

        public void Add(string value) {
            // The temporary string wrapper exists only for this call. Whether the array keeps the
            // string alive after disposal depends on the retain behaviour of the callbacks behind
            // ArrayCallBacks.
            CFString text = new CFString(value);
            try {
                CFNative.CFArrayAppendValue(typeRef, CFStringHandle.Of(text));
            } finally {
                if (text != null) {
                    ((System.IDisposable)text).Dispose();
                }
            }
        }

        public CFType Get(int index) {
            // Only the upper bound is tested here. On a three-element array, Get(3) sees Count 3
            // and returns a wrapper around a zero handle without making a native call, while
            // Get(2) fetches the last element.
            if (index >= Count) {
                return new CFType(System.IntPtr.Zero);
            }
            // Each call creates a new CFType around the element handle. Two calls for the same
            // index therefore give two distinct wrapper objects over one native value.
            return new CFType(CFNative.CFArrayGetValueAtIndex(typeRef, index));
        }

        /// <summary>
        /// Returns true when the native call completes. Any exception, such as a
        /// DllNotFoundException or EntryPointNotFoundException from the P/Invoke layer, is
        /// swallowed and reported as false.
        /// </summary>
        public bool Clear() {
            try {
                CFNative.CFArrayRemoveAllValues(typeRef);
                return true;
            } catch {
            }
            return false;
        }
    }

    /// <summary>
    /// The attribute takes a string argument and discards it, so an application of this attribute
    /// carries no readable data.
    /// </summary>
    internal class AssemblyInfoAttribute : System.Attribute {
        public AssemblyInfoAttribute(string str) {
        }
    }

    /// <summary>
    /// Growable CoreFoundation dictionary. Its string-keyed overloads convert keys, and sometimes
    /// values, into temporary CFString or CFNumber wrappers before calling the native add, get or
    /// set.
    /// </summary>
    public class CFMutableDictionary : CFType {
        public CFMutableDictionary(nint handle) : base(handle) {
        }

        /// <summary>
        /// As with CFMutableArray, the int literal selects the capacity constructor, giving a new
        /// dictionary with no fixed maximum size.
        /// </summary>
        public CFMutableDictionary() : this(0) {
        }

        public CFMutableDictionary(int capacity) {
            // Both callback tables come from CFNative's static constructor. They control how the
            // native dictionary treats the key and value handles it receives.
            typeRef = CFNative.CFDictionaryCreateMutable(System.IntPtr.Zero, capacity, CFNative.DictionaryKeyCallBacks, CFNative.DictionaryValueCallBacks);
        }

        public void Add(CFType key, CFType value) {
            // CFDictionaryAddValue has no effect when the key is already present, so adding the
            // same key twice leaves the first value in place. Use Set to replace a value.
            CFNative.CFDictionaryAddValue(typeRef, key.Handle, value.Handle);
        }

        public void Add(string key, CFType value) {
            CFType keyObject = new CFString(key);
            CFNative.CFDictionaryAddValue(typeRef, keyObject.Handle, value.Handle);
            // The key wrapper is disposed right after the add. The dictionary entry outlives it
            // only if the key callbacks retain or copy the key.
            keyObject.Dispose();
        }

        public void Add(string key, string value) {
            CFType keyObject = new CFString(key);
            CFType valueObject = new CFString(value);
            // Both strings are routed through the CFType overload, so adding "name" → "value"
            // becomes one CFDictionaryAddValue call with two CFString handles.
            this.Add(keyObject, valueObject);
            keyObject.Dispose();
            valueObject.Dispose();
        }

        public void Add(string key, int value) {
            // The int is boxed into a CFNumber and passed through Add(string, CFType). The key
            // therefore goes through the same temporary-CFString path, and the number wrapper is
            // disposed afterwards.
            CFType number = new CFNumber(value);
            this.Add(key, number);
            number.Dispose();
        }

        public CFType Get(string key) {
            try {
                // The lookup key is a newly built CFString. A missing key makes
                // CFDictionaryGetValue return NULL, so the caller gets a wrapper around a zero
                // handle, just as in the exception branch.
                return new CFType(CFNative.CFDictionaryGetValue(typeRef, CFStringHandle.Of(new CFString(key))));
            } catch {
                return new CFType(System.IntPtr.Zero);
            }
        }

        public bool Set(string key, CFType value) {
            try {
                // CFDictionarySetValue replaces the value for an existing key or inserts a new
                // pair. The method returns true whenever the call does not throw.
                CFNative.CFDictionarySetValue(typeRef, CFStringHandle.Of(new CFString(key)), value.Handle);
                return true;
            } catch {
                return false;
            }
        }

        public bool Clear() {
            try {
                CFNative.CFDictionaryRemoveAllValues(typeRef);
                return true;
            } catch {
                return false;
            }
        }

        public int Count {
            get {
                // Read from the native dictionary on each access.
                return CFNative.CFDictionaryGetCount(typeRef);
            }
        }

        public static CFMutableDictionary FromHandle(nint handle) {
            // Wraps an existing handle by calling the nint constructor.
            return new CFMutableDictionary(handle);
        }

        public static nint GetHandle(CFMutableDictionary dictionary) {
            // Returns the raw typeRef, giving callers the native handle for direct CFNative calls.
            return dictionary.typeRef;
        }

        public static string ToText(CFMutableDictionary dictionary) {
            // Delegates to ToString as inherited from CFType.
            return dictionary.ToString();
        }
    }

    /// <summary>
    /// SafeHandle subclass for CoreFoundation references. Zero and -1 count as invalid. When the
    /// handle is owned, releasing it calls CFRelease.
    /// </summary>
    public class CFSafeHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid {
        /// <summary>
        /// SafeHandle subclasses need a parameterless constructor so the interop marshaller can
        /// create them for return values. This one starts with a zero handle and marks it as owned.
        /// </summary>
        private CFSafeHandle() : this(System.IntPtr.Zero, true) {
        }

        public CFSafeHandle(nint handle, bool ownsHandle) : base(ownsHandle) {
            // The handle value is stored as given. It is not retained, so an owned handle passed
            // in here takes over one reference the caller already holds.
            this.SetHandle(handle);
        }

        protected override bool ReleaseHandle() {
            // Reports success when the value returned through the CFRelease binding equals 0.
            return CFNative.CFRelease(this.handle) == 0;
        }
    }

    /// <summary>
    /// Fixed-content CoreFoundation array that is either wrapped around an existing handle or built
    /// from an array of handles.
    /// </summary>
    public class CFArray : CFType {
        public CFArray() {
        }

        public CFArray(nint handle) : base(handle) {
        }

        public CFArray(nint[] values) {
            try {
                // Passing a zero callbacks pointer means CoreFoundation will not retain or release
                // the elements, so the caller must keep the values alive for as long as the array
                // exists. IntPtrArrayLength.Of(values) supplies the element count.
                typeRef = CFNative.CFArrayCreate(System.IntPtr.Zero, values, IntPtrArrayLength.Of(values), System.IntPtr.Zero);
            } catch {
                // Any exception during creation leaves the wrapper holding a zero handle instead
                // of propagating.
                typeRef = System.IntPtr.Zero;
            }
        }

        public int Count {
            get {
                return CFNative.CFArrayGetCount(typeRef);
            }
        }

        public CFType Get(int index) {
            // The same upper-bound guard as CFMutableArray.Get: an index at or beyond Count yields
            // a zero-handle wrapper.
            if (index >= Count) {
                return new CFType(System.IntPtr.Zero);
            }
            return new CFType(CFNative.CFArrayGetValueAtIndex(typeRef, index));
        }

        public bool Clear() {
            try {
                CFNative.CFArrayRemoveAllValues(typeRef);
                return true;
            } catch {
                return false;
            }
        }
    }

    /// <summary>
    /// Adds no members to CFType. It only gives a distinct wrapper type to native values that the
    /// program handles without inspecting.
    /// </summary>
    public class CFOpaqueObject : CFType {
        public CFOpaqueObject() {
        }

        public CFOpaqueObject(nint handle) : base(handle) {
        }
    }

    /// <summary>
    /// Wrapper over a CoreFoundation data object holding a byte buffer.
    /// </summary>
    public class CFData : CFType {
        public CFData() {
        }

        public CFData(nint handle) : base(handle) {
        }

        public int Length() {
            // The byte count is read from the native object on each call.
            return CFNative.CFDataGetLength(typeRef);
        }

        /// <summary>
        /// Compares against the fixed type id DataTypeId.
        /// </summary>
        public bool IsData() {
            return CFNative.CFGetTypeID(typeRef) == CFNative.DataTypeId;
        }

        public static CFData FromHandle(nint handle) {
            return new CFData(handle);
        }

        /// <summary>
        /// Exposes the raw handle, the same way the dictionary wrappers do.
        /// </summary>
        public static nint GetHandle(CFData data) {
            return data.typeRef;
        }
    }

    /// <summary>
    /// Fixed-content CoreFoundation dictionary that is wrapped around an existing handle or built
    /// from parallel key and value arrays. It can be serialized to a plist through ToPlist.
    /// </summary>
    public class CFDictionary : CFType {
        public CFDictionary() {
        }

        public CFDictionary(nint handle) : base(handle) {
        }

        public CFDictionary(string[] keys, nint[] values) {
            // Keys and values are paired by index, with the entry count taken from keys. For keys
            // {"a","b"} and values {h1,h2}, the result maps "a" to h1 and "b" to h2, so values
            // must hold at least as many entries as keys.
            nint[] keyHandles = IntPtrArrayFactory.Create(StringArrayLength.Of(keys));
            for (int index = 0; index < StringArrayLength.Of(keys); index++) {
                // Each key string becomes its own CFString, and the handle collected here is what
                // the native dictionary receives as the key.
                keyHandles[index] = CFStringHandle.Of(new CFString(keys[index]));
            }
            typeRef = CFNative.CFDictionaryCreate(System.IntPtr.Zero, keyHandles, values, StringArrayLength.Of(keys), CFNative.DictionaryKeyCallBacks, CFNative.DictionaryValueCallBacks);
        }

        public CFType Get(string key) {
            try {
                // Looks up through a temporary CFString key, exactly as CFMutableDictionary.Get
                // does. Both a missing key and an exception give a zero-handle wrapper.
                return new CFType(CFNative.CFDictionaryGetValue(typeRef, CFStringHandle.Of(new CFString(key))));
            } catch {
                return new CFType(System.IntPtr.Zero);
            }
        }

        public bool Set(string key, CFType value) {
            try {
                CFNative.CFDictionarySetValue(typeRef, CFStringHandle.Of(new CFString(key)), value.Handle);
                return true;
            } catch {
                return false;
            }
        }

        public bool Clear() {
            try {
                CFNative.CFDictionaryRemoveAllValues(typeRef);
                return true;
            } catch {
                return false;
            }
        }

        public int Count {
            get {
                return CFNative.CFDictionaryGetCount(typeRef);
            }
        }

        public static CFDictionary FromHandle(nint handle) {
            return new CFDictionary(handle);
        }

        public static nint GetHandle(CFDictionary dictionary) {
            return dictionary.typeRef;
        }

        public static string ToText(CFDictionary dictionary) {
            return dictionary.ToString();
        }

        public TQK ToPlist() {
            // CoreFoundation serializes the whole dictionary, nested values included, into an XML
            // property list held in a new CFData. A zero result means serialization failed.
            nint xmlData = CFNative.CFPropertyListCreateXMLData(System.IntPtr.Zero, this.typeRef);
            if (IntPtrInequality.AreDifferent(xmlData, System.IntPtr.Zero)) {
                // The using block disposes the CFData wrapper once the bytes have been copied out,
                // whichever way the block is left.
                using (CFData data = new CFData(xmlData)) {
                    byte[] bytes = data.GetBytes();
                    // The raw XML bytes are passed to PlistDataLog before parsing, so they are
                    // recorded even if TQK.I then fails on them.
                    PlistDataLog.Write(bytes);
                    using (System.IO.MemoryStream stream = new System.IO.MemoryStream(bytes)) {
                        // The memory stream reads the copied managed bytes, so parsing does not
                        // depend on the native data object that is disposed after this.
                        return TQK.I(stream);
                    }
                }
            }
            // Reached only when serialization returned zero. The caller gets a default-constructed
            // TQK instead of an exception.
            return new TQK();
        }
    }

    /// <summary>
    /// Treats its handle as a plain memory address rather than a CoreFoundation object.
    /// </summary>
    public class CFInt32Ref : CFType {
        public CFInt32Ref() {
        }

        public CFInt32Ref(nint handle) : base(handle) {
        }

        public int ReadInt32() {
            // Reads four bytes at typeRef. The handle must point to readable memory holding at
            // least one 32-bit integer.
            return Marshal.ReadInt32(this.typeRef);
        }

        public static CFInt32Ref FromHandle(nint handle) {
            return new CFInt32Ref(handle);
        }
    }

    /// <summary>
    /// Holds a byte table loaded once per process from an embedded resource. Strings are read from
    /// it by byte offset.
    /// </summary>
    internal class StringTable {
        internal static readonly byte[] data;

        static StringTable() {
            if (data == null) {
                // The manifest resource name is kept in Base64 form and turned back into text as
                // UTF-8 before the lookup.
                string resourceName = "Q29yZUZvdW5kYXRpb24k";
                byte[] nameBytes = System.Convert.FromBase64String(resourceName);
                resourceName = System.Text.Encoding.UTF8.GetString(nameBytes, 0, nameBytes.Length);
                // GetManifestResourceStream returns null when no resource has the decoded name,
                // and that null stream is passed on to ETC.I as is.
                System.IO.Stream resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
                // The resource stream is handed with the constant 97 to ETC.I, and the byte array
                // it returns becomes the table that every Get call indexes.
                data = ETC.I(97L, resourceStream);
            }
        }

        public StringTable() {
        }

        /// <summary>
        /// Decodes a length prefix at offset, then reads that many bytes as UTF-16. A clear top bit
        /// means a one-byte length (0x0A gives 10 bytes, which is 5 characters). Top bits 10 give a
        /// 14-bit big-endian length over two bytes, so 0x81 0x02 gives 258. Top bits 11 give a
        /// 30-bit length over four bytes.
        /// </summary>
        internal static string Get(int offset) {
            int length = 0;
            if ((data[offset] & 128) == 0) {
                length = data[offset];
                offset++;
            } else if ((data[offset] & 64) == 0) {
                // The mask ~128 clears only the top flag bit. The remaining six bits become the
                // high part of the two-byte length.
                length = ((data[offset] & ~128) << 8);
                length |= data[offset + 1];
                offset += 2;
            } else {
                // The mask ~192 clears both flag bits, so 0xC0 0x00 0x01 0x00 decodes to a length
                // of 256.
                length = ((data[offset] & ~192) << 24);
                length |= data[offset + 1] << 16;
                length |= data[offset + 2] << 8;
                length |= data[offset + 3];
                offset += 4;
            }

            // A zero length returns an empty string without touching the bytes after the prefix.
            if (length < 1) {
                return string.Empty;
            }
            // Offsets are not range-checked. A prefix or length running past the end of the table
            // throws ArgumentException or IndexOutOfRangeException from the array access or the
            // decoder.
            string text = System.Text.Encoding.Unicode.GetString(data, offset, length);
            // Interning means repeated reads of the same offset return one shared string instance
            // rather than a new allocation each time.
            return string.Intern(text);
        }
    }

    /// <summary>
    /// Static gateway to the native libraries. It holds P/Invoke declarations, string-taking
    /// wrappers around some of them, the values resolved when the class is initialized, and
    /// delegate types for native callbacks.
    /// </summary>
    public static class CFNative {
        /// <summary>
        /// Hard-coded CoreFoundation type ids, compared with CFGetTypeID results in the way
        /// CFData.IsData compares against DataTypeId.
        /// </summary>
        internal const int ArrayTypeId = 18;
        internal const int BooleanTypeId = 21;
        internal const int DataTypeId = 19;
        internal const int NumberTypeId = 22;
        internal const int DictionaryTypeId = 17;
        internal const int StringTypeId = 7;
        internal const int DateTypeId = 14;
        /// <summary>
        /// These three hold the values stored at their symbols: the static constructor dereferences
        /// each symbol address. They stay zero if the library could not be opened.
        /// </summary>
        public static nint FirstConstant;
        public static nint SecondConstant;
        public static nint ThirdConstant;
        /// <summary>
        /// These three hold the symbol addresses themselves, not dereferenced values, because the
        /// create functions expect a pointer to a callback table.
        /// </summary>
        internal static nint ArrayCallBacks;
        internal static nint DictionaryKeyCallBacks;
        internal static nint DictionaryValueCallBacks;

        /// <summary>
        /// The dl* bindings come from System.dylib and the kernel32 bindings from Windows.
        /// OpenLibrary, CloseLibrary and GetSymbol choose between them with SOK.BB.
        /// </summary>
        [DllImport("/usr/lib/System.dylib", EntryPoint = "dlopen")]
        static extern nint DlOpen([MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string path, int mode);
        [DllImport("/usr/lib/System.dylib", EntryPoint = "dlclose")]
        static extern int DlClose(nint library);
        [DllImport("/usr/lib/System.dylib", EntryPoint = "dlsym")]
        static extern nint DlSym(nint library, [MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string symbol);
        [DllImport("kernel32.dll", EntryPoint = "LoadLibrary")]
        static extern nint LoadLibrary(string path);
        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress")]
        static extern nint GetProcAddress(nint library, string symbol);
        [DllImport("kernel32.dll", EntryPoint = "FreeLibrary")]
        static extern bool FreeLibrary(nint library);
        /// <summary>
        /// Every binding below targets the CoreFoundation framework binary by absolute path. A
        /// binding is resolved on its first call, so a missing entry point fails only when that
        /// particular method is used.
        /// </summary>
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFRetain", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int CFRetain(nint value);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFRelease", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int CFRelease(nint value);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFArrayCreate", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern nint CFArrayCreate(nint allocator, nint[] values, int count, nint callBacks);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFArrayGetCount", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int CFArrayGetCount(nint array);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFArrayGetValueAtIndex", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern nint CFArrayGetValueAtIndex(nint array, int index);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFArrayRemoveAllValues", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void CFArrayRemoveAllValues(nint array);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFBooleanGetValue", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern bool CFBooleanGetValue(nint boolean);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFDataGetLength", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int CFDataGetLength(nint data);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFDataGetBytePtr", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern nint CFDataGetBytePtr(nint data);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFDataGetBytes", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void CFDataGetBytes(nint data, CFRange range, nint buffer);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFDataCreate", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern nint CFDataCreate(nint allocator, nint bytes, int length);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFNumberCreate", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern nint CFNumberCreate(nint allocator, CFNumber.CFNumberType type, nint value);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFNumberGetValue", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern bool CFNumberGetValue(nint number, nint type, nint value);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFNumberGetType", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern nint CFNumberGetType(nint number);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFNumberGetByteSize", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int CFNumberGetByteSize(nint number);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFPropertyListIsValid", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern bool CFPropertyListIsValid(nint propertyList, nint format);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFPropertyListCreateXMLData", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern nint CFPropertyListCreateXMLData(nint allocator, nint propertyList);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFPropertyListCreateData", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern nint CFPropertyListCreateData(nint allocator, nint propertyList, CFPropertyListFormat format, int options, nint error);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFPropertyListCreateWithData", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern nint CFPropertyListCreateWithData(nint allocator, nint data, int options, out CFPropertyListFormat format, nint error);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFPropertyListCreateFromStream", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern nint CFPropertyListCreateFromStream(nint allocator, nint stream, int length, int options, int format, nint error);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFPropertyListWriteToStream", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int CFPropertyListWriteToStream(nint propertyList, nint stream, int format, nint error);
        /// <summary>
        /// This is a second managed name for the native CFPropertyListIsValid entry point, taking
        /// the format as int instead of nint.
        /// </summary>
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFPropertyListIsValid", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern bool CFPropertyListIsValidFormat(nint propertyList, int format);
        /// <summary>
        /// These two overloads bind one native function. The byte[] form passes raw bytes, while
        /// the string form marshals the text as UTF-16 through LPWStr.
        /// </summary>
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFStringCreateWithCString", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern nint CFStringCreateWithCString(nint allocator, byte[] text, CFStringEncoding encoding);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFStringCreateWithCString", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern nint CFStringCreateWithCString(nint allocator, [MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string text, CFStringEncoding encoding);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFStringCreateWithCharacters", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern nint CFStringCreateWithCharacters(nint allocator, [MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string text, int length);
        /// <summary>
        /// As with the CString overloads, one native entry point is bound twice: once marshalling a
        /// string and once passing raw bytes.
        /// </summary>
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "__CFStringMakeConstantString", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern nint CFStringMakeConstantString(string text);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "__CFStringMakeConstantString", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern nint CFStringMakeConstantString(byte[] text);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFStringGetLength", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int CFStringGetLength(nint text);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFStringGetCharactersPtr", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern nint CFStringGetCharactersPtr(nint text);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFStringGetCharacters", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern nint CFStringGetCharacters(nint text, CFRange range, nint buffer);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFReadStreamCreateWithFile", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern nint CFReadStreamCreateWithFile(nint allocator, nint fileUrl);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFReadStreamOpen", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern bool CFReadStreamOpen(nint stream);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFReadStreamClose", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void CFReadStreamClose(nint stream);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFGetTypeID", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int CFGetTypeID(nint value);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFCopyDescription", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern nint CFCopyDescription(nint value);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFCopyTypeIDDescription", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern nint CFCopyTypeIDDescription(int typeId);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFURLCreateWithFileSystemPath", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern nint CFURLCreateWithFileSystemPath(nint allocator, nint filePath, int pathStyle, bool isDirectory);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFWriteStreamCreateWithFile", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern nint CFWriteStreamCreateWithFile(nint allocator, nint fileUrl);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFWriteStreamOpen", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern bool CFWriteStreamOpen(nint stream);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFWriteStreamClose", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void CFWriteStreamClose(nint stream);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFArrayCreateMutable", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern nint CFArrayCreateMutable(nint allocator, int capacity, nint callBacks);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFArrayAppendValue", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void CFArrayAppendValue(nint array, nint value);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFDictionaryGetValue", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern nint CFDictionaryGetValue(nint dictionary, nint key);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFDictionarySetValue", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void CFDictionarySetValue(nint dictionary, nint key, nint value);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFDictionaryGetCount", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int CFDictionaryGetCount(nint dictionary);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFDictionaryGetKeysAndValues", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern nint CFDictionaryGetKeysAndValues(nint dictionary, nint[] keys, nint[] values);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFDictionaryCreate", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern nint CFDictionaryCreate(nint allocator, nint[] keys, nint[] values, int count, nint keyCallBacks, nint valueCallBacks);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFDictionaryRemoveAllValues", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void CFDictionaryRemoveAllValues(nint dictionary);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFDictionaryCreateMutable", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern nint CFDictionaryCreateMutable(nint allocator, int capacity, nint keyCallBacks, nint valueCallBacks);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFDictionaryAddValue", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void CFDictionaryAddValue(nint dictionary, nint key, nint value);
        /// <summary>
        /// The sixteen UUID bytes are passed as separate byte arguments, in order from byte0 to
        /// byte15, matching the native parameter list.
        /// </summary>
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFUUIDGetConstantUUIDWithBytes", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern nint CFUUIDGetConstantUUIDWithBytes(nint allocator, byte byte0, byte byte1, byte byte2, byte byte3, byte byte4, byte byte5, byte byte6, byte byte7, byte byte8, byte byte9, byte byte10, byte byte11, byte byte12, byte byte13, byte byte14, byte byte15);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFUUIDCreateWithBytes", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern nint CFUUIDCreateWithBytes(nint allocator, byte byte0, byte byte1, byte byte2, byte byte3, byte byte4, byte byte5, byte byte6, byte byte7, byte byte8, byte byte9, byte byte10, byte byte11, byte byte12, byte byte13, byte byte14, byte byte15);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFUUIDCreateFromString", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern nint CFUUIDCreateFromStringNative(nint allocator, nint text);
        /// <summary>
        /// The mode or text string becomes a temporary CFString. It is disposed in finally after
        /// the native call returns, and the raw UUID handle is passed back unwrapped.
        /// </summary>
        public static nint CFUUIDCreateFromString(nint allocator, string text) {
            CFString value = new CFString(text);
            try {
                return CFUUIDCreateFromStringNative(allocator, CFStringHandle.Of(value));
            } finally {
                ((System.IDisposable)value).Dispose();
            }
        }
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFUUIDGetUUIDBytes", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern CFUUIDBytes CFUUIDGetUUIDBytes(nint uuid);
        /// <summary>
        /// The run-loop bindings set no calling convention, so they use the platform default, which
        /// is the C convention on macOS.
        /// </summary>
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFRunLoopAddSource")]
        private static extern void CFRunLoopAddSourceNative(nint runLoop, nint source, nint mode);
        /// <summary>
        /// The mode name is converted to a temporary CFString that lives only for the duration of
        /// the native add.
        /// </summary>
        public static void CFRunLoopAddSource(nint runLoop, nint source, string mode) {
            CFString value = new CFString(mode);
            try {
                CFRunLoopAddSourceNative(runLoop, source, CFStringHandle.Of(value));
            } finally {
                ((System.IDisposable)value).Dispose();
            }
        }
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFRunLoopRemoveSource")]
        private static extern void CFRunLoopRemoveSourceNative(nint runLoop, nint source, nint mode);
        /// <summary>
        /// Mirrors CFRunLoopAddSource. The mode string must name the same mode used when the source
        /// was added.
        /// </summary>
        public static void CFRunLoopRemoveSource(nint runLoop, nint source, string mode) {
            CFString value = new CFString(mode);
            try {
                CFRunLoopRemoveSourceNative(runLoop, source, CFStringHandle.Of(value));
            } finally {
                ((System.IDisposable)value).Dispose();
            }
        }
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFRunLoopGetCurrent")]
        public static extern nint CFRunLoopGetCurrent();
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFRunLoopRun")]
        public static extern void CFRunLoopRun();
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFRunLoopWakeUp")]
        public static extern void CFRunLoopWakeUp(nint runLoop);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFRunLoopStop")]
        public static extern void CFRunLoopStop(nint runLoop);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFRunLoopRunInMode")]
        private static extern CFRunLoopRunResult CFRunLoopRunInModeNative(nint mode, double seconds, nint returnAfterSourceHandled);
        /// <summary>
        /// returnAfterSourceHandled is passed through as a raw nint. The native result is returned
        /// unchanged once the temporary mode string has been disposed.
        /// </summary>
        public static CFRunLoopRunResult CFRunLoopRunInMode(string mode, double seconds, nint returnAfterSourceHandled) {
            CFString value = new CFString(mode);
            try {
                return CFRunLoopRunInModeNative(CFStringHandle.Of(value), seconds, returnAfterSourceHandled);
            } finally {
                ((System.IDisposable)value).Dispose();
            }
        }
        /// <summary>
        /// Runs before the first use of any CFNative member, including the callback fields read by
        /// the container constructors. It calls dlopen directly instead of going through
        /// OpenLibrary, so the Windows branch plays no part here.
        /// </summary>
        static CFNative() {
            nint library = DlOpen(StringTable.Get(1), 1);
            if (IntPtrEquality.AreEqual(library, System.IntPtr.Zero)) {
                // On failure the message is logged at UPK.Error and initialization ends with all
                // six resolved fields left at zero. Containers created afterwards then receive
                // zero callback pointers.
                VPK.I(StringTable.Get(135), UPK.Error);
                return;
            }
            if (IntPtrInequality.AreDifferent(library, System.IntPtr.Zero)) {
                // DlSym returns zero for a missing symbol, and Marshal.ReadIntPtr on zero throws.
                // That would make the static constructor fail, so every later use of CFNative
                // would throw TypeInitializationException.
                CFNative.FirstConstant = Marshal.ReadIntPtr(DlSym(library, StringTable.Get(184)));
                CFNative.SecondConstant = Marshal.ReadIntPtr(DlSym(library, StringTable.Get(213)));
                CFNative.ThirdConstant = Marshal.ReadIntPtr(DlSym(library, StringTable.Get(244)));
                // These stay as addresses with no dereference, so each points at its callback
                // structure inside the opened library.
                CFNative.DictionaryKeyCallBacks = DlSym(library, StringTable.Get(287));
                CFNative.DictionaryValueCallBacks = DlSym(library, StringTable.Get(346));
                CFNative.ArrayCallBacks = DlSym(library, StringTable.Get(409));
            }
        }

        /// <summary>
        /// On the SOK.BB branch the mode argument is ignored, because LoadLibrary takes only a
        /// path.
        /// </summary>
        public static nint OpenLibrary(string path, int mode) {
            if (SOK.BB) {
                return CFNative.LoadLibrary(path);
            }
            return CFNative.DlOpen(path, mode);
        }

        public static bool CloseLibrary(nint library) {
            if (SOK.BB) {
                return CFNative.FreeLibrary(library);
            }
            // dlclose returns 0 on success, so the comparison converts it to the same
            // true-on-success meaning that FreeLibrary returns directly.
            return CFNative.DlClose(library) == 0;
        }

        /// <summary>
        /// Returns zero when the symbol is not found, on both branches.
        /// </summary>
        public static nint GetSymbol(nint library, string symbol) {
            if (SOK.BB) {
                return CFNative.GetProcAddress(library, symbol);
            }
            return CFNative.DlSym(library, symbol);
        }

        /// <summary>
        /// Public callback signatures expressed with managed types. CopyDescriptionCallback returns
        /// a CFString wrapper rather than a handle.
        /// </summary>
        [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public delegate nint RetainCallback(nint allocator, nint value);
        [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public delegate void ReleaseCallback(nint allocator, nint value);
        [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public delegate CFString CopyDescriptionCallback(nint value);
        [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public delegate bool EqualCallback(nint value1, nint value2);
        /// <summary>
        /// Raw variants use only nint values, EqualCallbackRaw included, which returns nint instead
        /// of bool. When an instance is handed to native code as a function pointer, a reference to
        /// it must be kept so the garbage collector does not reclaim it while CoreFoundation can
        /// still call it.
        /// </summary>
        [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
        internal delegate nint RetainCallbackRaw(nint allocator, nint value);
        [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
        internal delegate void ReleaseCallbackRaw(nint allocator, nint value);
        [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
        internal delegate nint CopyDescriptionCallbackRaw(nint value);
        [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
        internal delegate nint EqualCallbackRaw(nint value1, nint value2);
        /// <summary>
        /// The hash callback has only this raw form and no managed-typed counterpart.
        /// </summary>
        [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
        internal delegate nint HashCallbackRaw(nint value);
    }
}
