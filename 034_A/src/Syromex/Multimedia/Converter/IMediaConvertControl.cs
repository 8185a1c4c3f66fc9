/*
 * Start, pause, resume and stop commands for a conversion, inherited by IRemoteMediaConverter.
 */
using System;
using System.Runtime.InteropServices;

namespace Syromex.Multimedia.Converter
{
    [ComVisible(true)]
    [Guid("F6A1ED72-4062-4308-8657-3D23CAEFF60F")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMediaConvertControl
    {
        /// <summary>
        /// PreserveSig returns the raw HRESULT instead of turning a failure into an exception, so
        /// callers must check the value.
        /// </summary>
        [PreserveSig]
        int Start();

        [PreserveSig]
        int Pause();

        [PreserveSig]
        int Resume();

        [PreserveSig]
        int Stop();
    }
}
