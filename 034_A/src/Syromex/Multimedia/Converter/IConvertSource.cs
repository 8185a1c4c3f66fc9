/*
 * Describes one input clip of a conversion, adding to the media, video and audio source interfaces
 * it inherits. It exposes the file name, decode model and decode settings, a start and length
 * window, and read-only media info.
 */
using System;
using System.Runtime.InteropServices;


namespace Syromex.Multimedia.Converter
{
    [ComVisible(true)]
    [Guid("7989E375-2877-4f59-A52E-4287C122B8CD")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IConvertSource : IMediaSource, IVideoSource, IAudioSource
    {
        string FileName { get; }

        /// <summary>
        /// Settable here, and also passed as an argument to IConvertSourceList.Add.
        /// </summary>
        DEC_MODEL DecodeModel { get; set; }

        IVideoDecodeParams VideoDecodeParams { get; }

        IAudioDecodeParams AudioDecodeParams { get; }

        double TimeStart
        {
            get;
            set;
        }

        double TimeLength
        {
            get;
            set;
        }

        IMediaVideoInfo VideoInfo
        {
            get;
        }
        IMediaAudioInfo AudioInfo
        {
            get;
        }
        IMediaFileInfo MediaInfo
        {
            get;
        }
    }
}
