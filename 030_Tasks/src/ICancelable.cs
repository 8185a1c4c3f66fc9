/*
 * COM-visible dual interface with a readable and writable Cancel flag.
 */
namespace Tasks {
    using System;
    using System.Runtime.InteropServices;

    [InterfaceType(ComInterfaceType.InterfaceIsDual), Guid("F0E19E7E-F1A4-4FF7-AE31-99E1D0D4A0DF"), ComVisible(true)]
    public interface ICancelable {
        bool Cancel { get; set; }
    }
}
