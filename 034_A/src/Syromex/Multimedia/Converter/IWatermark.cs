/*
 * Watermark overlay settings: alignment, a marshaled bitmap image, a bounding rectangle, opacity,
 * and a start time and duration.
 */
using System;
using System.Runtime.InteropServices;
using Syromex.COM;

namespace Syromex.Multimedia.Converter
{
    [ComVisible(true)]
    [Guid("8BD0DA4D-1435-4e5b-BAE8-89E864BEE92B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWatermark
    {
        WatermarkAlign Align
        {
            get;
            set;
        }

        IMarshalBitmapData Image
        {
            get;
            set;
        }

        RECTF Bounds
        {
            get;
            set;
        }

        int Opacity
        {
            get;
            set;
        }

        /// <summary>
        /// Held as long, unlike the double TimeStart and TimeLength of IConvertSource.
        /// </summary>
        long StartTime
        {
            get;
            set;
        }

        long Duration
        {
            get;
            set;
        }
    }
}
