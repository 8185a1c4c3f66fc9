/*
 * Main COM interface of the converter. It adds output file, clip time, sources, a progress sink,
 * output storage and effect settings to the start/pause/resume/stop control inherited from
 * IMediaConvertControl. Interface-typed members with only a getter hand out sub-objects that are
 * configured in place.
 */
using System;
using System.Runtime.InteropServices;
using Syromex.COM;

namespace Syromex.Multimedia.Converter
{
    [ComVisible(true)]
    [Guid("2FD501FB-E2BB-487E-8260-C6450BEA51F2")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IRemoteMediaConverter : IMediaConvertControl
    {
        string OutputFile
        {
            get;
            set;
        }

        IMediaEncodeParams EncodeParams
        {
            get;
        }

        EncodeClipTime ClipTime
        {
            get;
            set;
        }

        ISplitParams SplitParams { get; }

        IConvertSourceList Sources { get; }

        /// <summary>
        /// Settable so a caller can hand in its own IMediaConvertProgress object to receive
        /// OnProgress calls.
        /// </summary>
        IMediaConvertProgress Progress
        {
            get;
            set;
        }

        IWatermark Watermark { get; }

        IConverterPreview Preview { get; }

        IComDirectoryConsumer OutputStorage
        {
            get;
            set;
        }

        ISubPicParams SubPicParams { get; }

        IFadeParams FadeParams { get; }
    }
}
