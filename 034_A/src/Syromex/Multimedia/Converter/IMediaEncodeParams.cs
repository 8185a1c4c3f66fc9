/*
 * Groups the output settings: container code, two-pass and stream on/off flags, and the nested
 * video, audio and meta-info parameter objects.
 */
using System;
using System.Runtime.InteropServices;
using Syromex.COM;

namespace Syromex.Multimedia.Converter
{
    [ComVisible(true)]
    [Guid("42BEA95B-8A88-4b34-A88D-9975A0F372B4")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMediaEncodeParams
    {
        uint FileFourCC { get; set; }

        bool UseTwoPass { get; set; }

        /// <summary>
        /// Read-only estimate, typed long so sizes beyond 2 GB fit.
        /// </summary>
        long EstimateDiskSpace { get; }

        bool DisableVideo { get; set; }

        bool DisableAudio { get; set; }

        IVideoEncodeParams VideoEncodeParams { get; }

        IAudioEncodeParams AudioEncodeParams { get; }

        IMediaMetaInfo MetaInfo { get; }
    }
}
