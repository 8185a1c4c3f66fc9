/*
 * Acts as a custom interop marshaler whose native buffers are freed with FreeCoTaskMem, so they
 * must come from the COM task allocator. GetInstance hands out one shared instance whatever cookie
 * it receives.
 */
namespace PelmeVia
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    public sealed partial class NativeDataMarshaler : ICustomMarshaler
    {
        private static NativeDataMarshaler instance;

        public void CleanUpNativeData(IntPtr pNativeData)
        {
            Marshal.FreeCoTaskMem(pNativeData);
        }

        public void CleanUpManagedData(object managedObj)
        {
        }

        public int GetNativeDataSize()
        {
            // Returning -1 signals that the native data has no fixed size.
            return -1;
        }

        public static ICustomMarshaler GetInstance(string cookie)
        {
            if (instance == null)
            {
                instance = new NativeDataMarshaler();
            }
            return instance;
        }
    }
}
