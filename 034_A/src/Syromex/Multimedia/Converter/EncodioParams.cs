/*
 * Parameter holders that carry the converter's decode, encode, metadata and watermark settings and
 * copy them into the native structures the conversion engine takes. The decode classes build a
 * DecParam only when some setting differs from its default, so an all-default object passes null
 * to the decoder. The encode and metadata classes copy their properties field by field in
 * AssignTo. Watermark also owns unmanaged memory for a bitmap header and pixel data: it allocates
 * this in AssignTo, keeps it in fields so the pointers stay valid, and frees it at the start of
 * the next AssignTo or on Dispose.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;

using Syromex.COM;
using Syromex.QCom;
using Syromex.Multimedia;
using WS.VideoConverter;
using Syromex.Multimedia.Interfaces;

namespace Syromex.Multimedia.Converter
{
    /// <summary>
    /// 视频解码参数
    /// </summary>
    public class VideoDecodeParams : IVideoDecodeParams
    {
        public VideoDecodeParams()
        {
        }

        /// <summary>
        /// Returns null when the program, stream and sub-stream IDs are all zero and DirectCopy is
        /// off. Otherwise every field is copied; for example, StreamID 2 alone gives ProgramID 0,
        /// Track 2 and SubTrack 0.
        /// </summary>
        public DecParam GetDecParam()
        {
            if (this.ProgramID == 0 && this.StreamID == 0 && this.DirectCopy == false && this.SubStreamID == 0)
            {
                return null;
            }

            DecParam param = new DecParam();
            param.ProgramID = this.ProgramID;
            param.Track = this.StreamID;
            param.DirectCopy = this.DirectCopy;
            param.SubTrack = this.SubStreamID;

            return param;
        }

        #region IVideoDecodeParams Members

        /// <summary>
        /// Zero means "any program", here and in ConvertSource's stream search.
        /// </summary>
        public int ProgramID
        {
            get;
            set;
        }



        /// <summary>
        /// Matched against a stream's Id in ConvertSource and passed to the decoder as Track.
        /// </summary>
        public int StreamID
        {
            get;
            set;
        }

        public bool DirectCopy
        {
            get;
            set;
        }

        public int SubStreamID
        {
            get;
            set;
        }

        #endregion
    }

    /// <summary>
    /// 音频解码参数
    /// </summary>
    public class AudioDecodeParams : IAudioDecodeParams
    {
        public AudioDecodeParams()
        {
        }

        /// <summary>
        /// Same rule as the video version, but there is no sub-stream to check or copy.
        /// </summary>
        public DecParam GetDecParam()
        {
            if (this.ProgramID == 0 && this.StreamID == 0 && this.DirectCopy == false)
            {
                return null;
            }

            DecParam param = new DecParam();
            param.ProgramID = this.ProgramID;
            param.Track = this.StreamID;
            param.DirectCopy = this.DirectCopy;

            return param;
        }

        #region IAudioDecodeParams Members
        public int ProgramID
        {
            get;
            set;
        }


        public int StreamID
        {
            get;
            set;
        }

        public bool DirectCopy
        {
            get;
            set;
        }

        #endregion
    }

    /// <summary>
    /// 视频编码参数
    /// </summary>
    public class VideoEncodeParams : IVideoEncodeParams
    {
        public VideoEncodeParams()
        {

        }

        /// <summary>
        /// Writes into the caller's struct by reference. ZoomMode and InterpolationMode go to
        /// ResizeStyle and Interpolation, and UseVBR goes to IsVBR. Fields of VideoParam that are
        /// not listed keep the caller's values.
        /// </summary>
        public void AssignTo(ref VideoParam param)
        {
            param.FourCC = this.FourCC;
            param.Width = this.Width;
            param.Height = this.Height;
            param.FrameRate = this.FrameRate;
            param.Bitrate = this.Bitrate;
            param.IsVBR = this.UseVBR;
            param.MaxBitrate = this.MaxBitrate;
            param.ResizeStyle = this.ZoomMode;
            param.Interpolation = this.InterpolationMode;
            param.Compression = this.Compression;
            param.BitsDepth = this.BitsDepth;
            param.Format = this.MpegFormat;
            param.Norm = this.Norm;
            param.Aspect = this.Aspect;
            param.FieldEnc = this.FieldEnc;
        }

        #region IVideoEncodeParams Members

        public uint FourCC
        {
            get;
            set;
        }

        /// <summary>
        /// Width and Height also set ConvertSource's resizer output size, and FrameRate sets the
        /// slider's output rate, so these values shape decoding as well as encoding.
        /// </summary>
        public int Width
        {
            get;
            set;
        }

        public int Height
        {
            get;
            set;
        }

        public double FrameRate
        {
            get;
            set;
        }

        public int Bitrate
        {
            get;
            set;
        }

        public int MaxBitrate
        {
            get;
            set;
        }

        public bool UseVBR
        {
            get;
            set;
        }

        public VideoZoomMode ZoomMode
        {
            get;
            set;
        }

        public VideoInterpolationMode InterpolationMode
        {
            get;
            set;
        }

        public uint Compression
        {
            get;
            set;
        }

        public int BitsDepth
        {
            get;
            set;
        }

        public MPEGFormat MpegFormat
        {
            get;
            set;
        }

        public TVNorm Norm
        {
            get;
            set;
        }

        public AspectRatio Aspect
        {
            get;
            set;
        }

        public bool FieldEnc
        {
            get;
            set;
        }

        #endregion
    }

    /// <summary>
    /// 音频编码参数
    /// </summary>
    public class AudioEncodeParams : IAudioEncodeParams
    {
        public AudioEncodeParams()
        {
        }

        /// <summary>
        /// Copies every audio setting into the caller's struct. SampleRate and Channels also
        /// configure ConvertSource's audio process.
        /// </summary>
        public void AssignTo(ref AudioParam param)
        {
            param.FourCC = this.FourCC;
            param.SampleRate = this.SampleRate;
            param.Channels = this.Channels;
            param.Bitrate = this.Bitrate;
            param.IsVBR = this.UseVBR;
            param.MaxBitrate = this.MaxBitrate;
            param.BitsPerSample = this.BitsPerSample;
        }


        #region IAudioEncodeParams Members


        public uint FourCC
        {
            get;
            set;
        }

        public int SampleRate
        {
            get;
            set;
        }

        public int Channels
        {
            get;
            set;
        }

        public int Bitrate
        {
            get;
            set;
        }

        public bool UseVBR
        {
            get;
            set;
        }

        public int MaxBitrate
        {
            get;
            set;
        }

        public int BitsPerSample
        {
            get;
            set;
        }

        #endregion
    }

    /// <summary>
    /// 媒体元数据
    /// </summary>
    public class MediaMetaInfo : IMediaMetaInfo
    {
        public MediaMetaInfo()
        {
        }

        /// <summary>
        /// Each text property is converted by StringUtils.ToWCharArray and written into the
        /// matching MetaDataInfo field of the caller's struct.
        /// </summary>
        public void AssignTo(ref MetaDataInfo metaInfo)
        {
            StringUtils.ToWCharArray(this.Album, out metaInfo.Album);
            StringUtils.ToWCharArray(this.Artist, out metaInfo.Artist);
            StringUtils.ToWCharArray(this.Year, out metaInfo.Year);
            StringUtils.ToWCharArray(this.Genre, out metaInfo.Genre);
            StringUtils.ToWCharArray(this.Publisher, out metaInfo.Publisher);
            StringUtils.ToWCharArray(this.Title, out metaInfo.Title);
            StringUtils.ToWCharArray(this.TrackNumber, out metaInfo.TrackNumber);
        }

        #region IMediaMetaInfo Members

        public string Artist
        {
            get;
            set;
        }

        public string Title
        {
            get;
            set;
        }

        public string TrackNumber
        {
            get;
            set;
        }

        public string Album
        {
            get;
            set;
        }

        public string Year
        {
            get;
            set;
        }

        public string Genre
        {
            get;
            set;
        }

        public string Publisher
        {
            get;
            set;
        }

        #endregion
    }

    /// <summary>
    /// 水印参数
    /// </summary>
    public class Watermark : DisposableObject, IWatermark
    {
        /// <summary>
        /// Unmanaged copies of the header and pixels that AssignTo hands out through
        /// WatermarkParam. They must stay allocated while the engine uses that struct, and they are
        /// freed by the next AssignTo or by Dispose.
        /// </summary>
        private IntPtr lpbi;
        private IntPtr lpbits;

        public Watermark()
        {
            // Bounds starts as a default RECTF so it is never null.
            this.Bounds = new RECTF();
        }

        protected override void Dispose(bool disposing)
        {
            DisposePointers();
            base.Dispose(disposing);
        }

        private void DisposePointers()
        {

            if (this.lpbi != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(this.lpbi);
                this.lpbi = IntPtr.Zero;
            }

            if (this.lpbits != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(this.lpbits);
                this.lpbits = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Frees the previous buffers first, so pointers from an earlier call become invalid. A
        /// valid watermark gets a fresh header and pixel copy. An invalid one clears both pointers,
        /// the opacity and the rectangle, and resets the alignment to left-top.
        /// </summary>
        public void AssignTo(ref WatermarkParam param)
        {

            DisposePointers();

            if (CheckValid())
            {
                param.Module = IntPtr.Zero;
                param.ID = string.Empty;

                param.Align = this.Align;
                param.Opacity = this.Opacity;

                int bitCount = 0;
                // Converts the GDI+ pixel format into a bit count for the header, e.g.
                // Format24bppRgb gives 24. Formats not listed leave bitCount at 0.
                switch ((PixelFormat)this.Image.PixelFormat)
                {
                    #region case
                    case PixelFormat.Format32bppRgb:
                    case PixelFormat.Format32bppPArgb:
                    case PixelFormat.Format32bppArgb:
                        bitCount = 32;
                        break;
                    case PixelFormat.Format24bppRgb:
                        bitCount = 24;
                        break;
                    case PixelFormat.Format16bppRgb555:
                    case PixelFormat.Format16bppRgb565:
                    case PixelFormat.Format16bppArgb1555:
                    case PixelFormat.Format16bppGrayScale:
                        bitCount = 16;
                        break;
                    case PixelFormat.Format8bppIndexed:
                        bitCount = 8;
                        break;
                    case PixelFormat.Format4bppIndexed:
                        bitCount = 4;
                        break;
                    case PixelFormat.Format1bppIndexed:
                        bitCount = 1;
                        break;
                        #endregion
                }

                BITMAPINFOHEADER bi = new BITMAPINFOHEADER(this.Image.Width, this.Image.Height, bitCount);

                // After DisposePointers this is always zero, so each call allocates a new block
                // sized to the header.
                if (this.lpbi == IntPtr.Zero)
                {
                    this.lpbi = Marshal.AllocCoTaskMem(Marshal.SizeOf(bi));
                }
                Marshal.StructureToPtr(bi, this.lpbi, true);

                param.lpbi = this.lpbi;

                // With no pixel data lpBits is cleared.
                if (this.Image.Bits != null && this.Image.Bits.Length > 0)
                {
                    // The pixel block is allocated exactly Bits.Length bytes long, and the pixels
                    // are copied byte for byte.
                    if (this.lpbits == IntPtr.Zero)
                    {
                        this.lpbits = Marshal.AllocCoTaskMem(this.Image.Bits.Length);
                    }
                    Marshal.Copy(this.Image.Bits, 0, this.lpbits, this.Image.Bits.Length);

                    param.lpBits = this.lpbits;
                }
                else
                {
                    param.lpBits = IntPtr.Zero;
                }

            }
            else
            {
                param.lpbi = IntPtr.Zero;
                param.lpBits = IntPtr.Zero;
                param.Opacity = 0;
                param.Rect = new tagRECT();
                param.Align = WatermarkAlign.WATERMARK_ALIGN_LEFT_TOP;
            }
        }


        /// <summary>
        /// Valid means an image with positive width and height and an opacity above zero; opacity 0
        /// counts as no watermark.
        /// </summary>
        public bool CheckValid()
        {
            return this.Image != null && this.Image.Width > 0 && this.Image.Height > 0 && this.Opacity > 0;
        }


        #region IWatermark Members
        public IMarshalBitmapData Image
        {

            get;
            set;
        }

        public WatermarkAlign Align
        {
            get;
            set;
        }

        public RECTF Bounds
        {
            get;
            set;
        }

        public int Opacity
        {
            get;
            set;
        }

        public long StartTime
        {
            get;
            set;
        }

        public long Duration
        {
            get;
            set;
        }

        #endregion
    }


}
