/*
 * Progress reporting for a conversion, through a callback COM interface and a delegate with the
 * same parameters.
 */
using System;
using System.Runtime.InteropServices;

namespace Syromex.Multimedia.Converter
{
    public delegate void MediaConvertProgressCallback(MediaEncodingStep step, int progress, int progressMax);

    [ComVisible(true)]
    [Guid("A965E859-77E7-4878-AB1F-CBC8A51A1D02")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IMediaConvertProgress
    {
        [PreserveSig]
        int OnProgress(MediaEncodingStep step, int progress, int progressMax);
    }
}
