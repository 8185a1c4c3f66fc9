/*
 * Video encoding settings: codec, frame size and rate, bitrate control, scaling and interpolation,
 * compression, bit depth, MPEG format, TV norm, aspect ratio and field encoding. Like the other
 * IUnknown interfaces, its member order fixes the vtable layout.
 */
using System;
using System.Runtime.InteropServices;

namespace Syromex.Multimedia.Converter
{
    [ComVisible(true)]
    [Guid("17600BAD-2996-41c1-B9AC-A9CF406460CE")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVideoEncodeParams
    {
        uint FourCC
        {
            get;
            set;
        }

        int Width
        {
            get;
            set;
        }

        int Height
        {
            get;
            set;
        }

        /// <summary>
        /// Double, so fractional rates such as 29.97 can be given.
        /// </summary>
        double FrameRate
        {
            get;
            set;
        }

        int Bitrate
        {
            get;
            set;
        }

        /// <summary>
        /// Sits next to Bitrate and UseVBR, but the interface itself enforces no relation between
        /// them.
        /// </summary>
        int MaxBitrate
        {
            get;
            set;
        }

        bool UseVBR
        {
            get;
            set;
        }

        VideoZoomMode ZoomMode
        {
            get;
            set;
        }

        VideoInterpolationMode InterpolationMode
        {
            get;
            set;
        }

        /// <summary>
        /// A separate unsigned value beside FourCC; the interface does not tie the two together.
        /// </summary>
        uint Compression
        {
            get;
            set;
        }

        int BitsDepth
        {
            get;
            set;
        }

        MPEGFormat MpegFormat
        {
            get;
            set;
        }

        TVNorm Norm
        {
            get;
            set;
        }

        AspectRatio Aspect
        {
            get;
            set;
        }

        bool FieldEnc
        {
            get;
            set;
        }
    }
}
