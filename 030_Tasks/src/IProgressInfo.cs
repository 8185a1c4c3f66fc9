/*
 * COM-visible dual progress snapshot: an integer percent, an arbitrary state object and a cancel
 * flag.
 */
namespace Tasks {
    using System;
    using System.Runtime.InteropServices;

    [Guid("114F9434-E2F2-4065-9E3E-E8EEF20C6F1E"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IProgressInfo {
        int Percent { get; }
        object State { get; }
        bool Cancel { get; }
    }
}
