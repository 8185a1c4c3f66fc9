using System;
using System.Runtime.InteropServices;

namespace Syromex.Multimedia.Converter
{
    /// <summary>
    /// Which program and streams of a source the video decoder opens; 0 means any.
    /// </summary>
    [ComVisible(true)]
    [Guid("A83A0987-295E-476d-ABCE-CEA4294A1A78")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVideoDecodeParams
    {
        int ProgramID { get; set; }
        int StreamID { get; set; }
        bool DirectCopy { get; set; }
        int SubStreamID { get; set; }
    }

    [ComVisible(true)]
    [Guid("A7F44E11-BC90-41cc-BA5C-FD8BBBBB0A7A")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IAudioDecodeParams
    {
        int ProgramID { get; set; }
        int StreamID { get; set; }
        bool DirectCopy { get; set; }
    }

    [ComVisible(true)]
    [Guid("07615CCD-F2D6-40af-8501-52B6C345EDE0")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMediaMetaInfo
    {
        string Artist { get; set; }
        string Title { get; set; }
        string TrackNumber { get; set; }
        string Album { get; set; }
        string Year { get; set; }
        string Genre { get; set; }
        string Publisher { get; set; }
    }

    /// <summary>
    /// How the output is split (by time in ms or size in MB), and the files a conversion made.
    /// </summary>
    [ComVisible(true)]
    [Guid("E5968106-FC26-4709-A73A-7A56218A3555")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISplitParams
    {
        SplitStyle Style { get; set; }
        uint Limit { get; set; }
        int TargetCount { get; }
        string this[int index] { get; }
    }

    /// <summary>
    /// Picture of the video being converted, at a given size.
    /// </summary>
    [ComVisible(true)]
    [Guid("BF3137F9-F0FA-48ee-9D81-E7C281F593FC")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IConverterPreview
    {
        IMarshalBitmapData GetImage(int width, int height);
        IVideoSource Source { get; }
    }

    [ComVisible(true)]
    [Guid("996473DA-D5BB-4996-98E4-DE99B84A5199")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISubPicParams
    {
        string SubPicFileName { get; set; }
        ISubPicStyle SubPic { get; }
        int Opacity { get; set; }
    }

    /// <summary>
    /// Audio fade lengths in seconds; 0 turns a fade off.
    /// </summary>
    [ComVisible(true)]
    [Guid("78D2044E-7AB4-472C-89D3-D055C9EA6179")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IFadeParams
    {
        double FadeInLength { get; set; }
        double FadeOutLength { get; set; }
    }

    public enum WatermarkAlign
    {
        WATERMARK_ALIGN_LEFT_TOP,
    }

    /// <summary>
    /// Rectangle of a watermark in the picture; handed through to the engine unread.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECTF
    {
    }
}
