/*
 * Audio encoding settings exposed as a COM interface made only of read-write properties, reached
 * through IMediaEncodeParams.AudioEncodeParams.
 */
using System;
using System.Runtime.InteropServices;


namespace Syromex.Multimedia.Converter
{
    [ComVisible(true)]
    [Guid("87EE9D6B-AAE5-43bd-A285-AA42DB66BA6F")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IAudioEncodeParams
    {
        /// <summary>
        /// Codec identifier, held as a four-character code packed into an unsigned 32-bit value.
        /// </summary>
        uint FourCC { get; set; }

        int SampleRate { get; set; }

        int Channels { get; set; }

        int Bitrate
        {
            get;
            set;
        }

        bool UseVBR
        {
            get;
            set;
        }

        int MaxBitrate
        {
            get;
            set;
        }

        int BitsPerSample
        {
            get;
            set;
        }
    }
}
