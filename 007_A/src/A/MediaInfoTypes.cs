using System;
using System.Runtime.InteropServices;

namespace A
{
	/// <summary>
	/// A MediaInfo snapshot: header values, programs and the tags.
	/// </summary>
	public interface IMediaFileInfo
	{
		uint FourCC { get; }
		string FileName { get; }
		string Description { get; }
		int Bitrate { get; }
		double Length { get; }
		IProgramCollection Programs { get; }
		string Title { get; }
		string Software { get; }
		string Track { get; }
		string Copyright { get; }
		string Subject { get; }
		string Comment { get; }
		string Genre { get; }
	}

	/// <summary>
	/// Which program (Z) and tracks (AB, BB) a source opens; -1 means no track. I holds the
	/// marshalled size.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class StreamSelection
	{
		public int I;
		public int Z;
		public int AB;
		public int BB;
	}

	/// <summary>
	/// Decode mode of a source.
	/// </summary>
	public enum DecodeModel
	{
		I,
		Z,
		AB,
		BB,
		CB,
	}

	/// <summary>
	/// A folder the encoder writes into (Syromex.COM.IComDirectoryConsumer).
	/// </summary>
	public interface IEngineDirectoryConsumer
	{
	}

	/// <summary>
	/// Video description of a stream: width, height, frame rate, frame count, aspect x and y,
	/// compression, bit depth and capabilities.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct VideoStreamFormat
	{
		public int Width;
		public int Height;
		public double FrameRate;
		public int TotalFrames;
		public int AspectX;
		public int AspectY;
		public uint Compression;
		public int BitsDepth;
		public PCN CapsFlag;
	}

	/// <summary>
	/// Audio description of a stream: sample rate, channels, bits per sample, bytes per second and
	/// capabilities.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct AudioStreamFormat
	{
		public int SampleRate;
		public int Channels;
		public int BitsPerSample;
		public int BytesPerSecond;
		public PCN CapsFlag;
	}

	/// <summary>
	/// A RECT: left, top, right and bottom edges.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct RECT
	{
		public int Left;
		public int Top;
		public int Right;
		public int Bottom;

		public RECT(System.Drawing.Rectangle rectangle)
		{
			this.Left = rectangle.Left;
			this.Top = rectangle.Top;
			this.Right = rectangle.Right;
			this.Bottom = rectangle.Bottom;
		}

		public System.Drawing.Rectangle ToRectangle()
		{
			return System.Drawing.Rectangle.FromLTRB(this.Left, this.Top, this.Right, this.Bottom);
		}

		public static RECT FromLTRB(int left, int top, int right, int bottom)
		{
			RECT result = new RECT();
			result.Left = left;
			result.Top = top;
			result.Right = right;
			result.Bottom = bottom;
			return result;
		}
	}

	/// <summary>
	/// Start and end of a trim, in 100-ns units.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct TrimSpan
	{
		public long Start;
		public long End;
	}

	/// <summary>
	/// Time range of a clip on the timeline: start (I), end (Z), trim from (AB) and trim to (BB),
	/// in seconds.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct FBN
	{
		public double I;
		public double Z;
		public double AB;
		public double BB;
	}

	/// <summary>
	/// Bounds of an overlay element; handed through to the engine unread.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct RECTF
	{
	}

	/// <summary>
	/// Subtitle shadow; handed through to the engine unread.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct SHADOWPARAM
	{
	}

	/// <summary>
	/// Encode profile of one pin: output FourCC, video and audio settings, and whether video or
	/// audio is off.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct EncodeProfile
	{
		public uint FourCC;
		public VideoEncodeProfile Video;
		public AudioEncodeProfile Audio;
		public bool NoVideo;
		public bool NoAudio;
	}

	/// <summary>
	/// Video settings of a profile: width, height, zoom, scaling and options.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct VideoEncodeProfile
	{
		public int Width;
		public int Height;
		public VideoZoomMode ZoomMode;
		public VideoInterpolationMode InterpolationMode;
		public CCN Options;
	}

	/// <summary>
	/// Audio settings of a profile: sample rate, channels and options.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct AudioEncodeProfile
	{
		public int SampleRate;
		public int Channels;
		public CCN Options;
	}

	/// <summary>
	/// Overlay placement of an encode; handed through to the engine unread.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct JCN
	{
	}

	public enum DCN
	{
	}

	/// <summary>
	/// How a picture fits the output: ResizeTo16_9 and ResizeTo4_3 resize to 16:9 and 4:3.
	/// </summary>
	public enum VideoZoomMode
	{
		I,
		Z,
		AB,
		ResizeTo16_9,
		ResizeTo4_3,
	}

	/// <summary>
	/// Scaling filter of the video resizer.
	/// </summary>
	public enum VideoInterpolationMode
	{
	}

	/// <summary>
	/// Activity of a transcoder.
	/// </summary>
	public enum TranscoderStatus
	{
		Closed,
		Ready,
		Running,
		Paused,
		Completed,
	}

	public enum YVM
	{
	}

	/// <summary>
	/// Kind of stream a clip callback asks for.
	/// </summary>
	public enum GBN
	{
		VIDEO,
		AUDIO,
	}

	/// <summary>
	/// What a clip callback is asked to do: hand out a stream (GETTER) or release it.
	/// </summary>
	public enum WXM
	{
		GETTER,
	}

	public enum YDN
	{
	}

	public enum CEN
	{
	}

	public enum FDN
	{
		I,
		Z,
	}

	public enum DDN
	{
		I,
		Z,
		AB,
	}

	/// <summary>
	/// A decoded sample: stream kind and, for video, its frame (iq.I.ih).
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class DecodedSample
	{
		public MediaStreamType StreamType;
		public GDN iq;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct GDN
	{
		public JDN I;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct JDN
	{
		public FDN I;
		public YuvFrame ih;
	}

	/// <summary>
	/// A planar YUV 4:2:0 frame: format, Y plane and its row length, U and V planes and their row
	/// length, width and height.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct YuvFrame
	{
		public DDN Format;
		public IntPtr Y;
		public int YStride;
		public IntPtr U;
		public IntPtr V;
		public int UVStride;
		public int Width;
		public int Height;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct IDN
	{
	}

	/// <summary>
	/// Stage of an encode as MediaEncoder reports it. Encoding, Finished and Error are the names
	/// the conversion task uses for Z, AB and DB.
	/// </summary>
	public enum MediaEncodingStep
	{
		I,
		Z,
		AB,
		BB,
		CB,
		DB,
		EB,
		FB,
		GB,
		HB,
		IB,
		JB,
		Progress,
		Aborted,
		Failed,
		Encoding = Z,
		Finished = AB,
		Error = DB,
	}

	public delegate void EncodeProgressEventHandler(object sender, EncodeProgressEventArgs e);

	public delegate int XXM(nint context);

	public delegate int YXM(nint context);
}
