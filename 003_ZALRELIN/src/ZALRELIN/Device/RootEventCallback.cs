namespace ZALRELIN.Device
{
    using System;
    using System.Runtime.InteropServices;
    /// <summary>
    /// Cdecl callback handed to native code, which must stay referenced while it can fire.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int RootEventCallback(int eventType, IntPtr data);
}
