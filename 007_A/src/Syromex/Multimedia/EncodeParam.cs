using System.Runtime.InteropServices;

namespace Syromex.Multimedia
{
	/// <summary>
	/// What one output channel encodes; a converter adds it once per channel with the other kind
	/// of stream disabled.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct EncodeParam
	{
		public uint FourCC;
		public bool VideoDisable;
		public bool AudioDisable;
		public VideoParam Video;
		public AudioParam Audio;
		public MetaDataInfo metaDataInfo;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct VideoParam
	{
		public uint FourCC;
		public int Width;
		public int Height;
		public double FrameRate;
		public int Bitrate;
		public bool IsVBR;
		public int MaxBitrate;
		public VideoZoomMode ResizeStyle;
		public VideoInterpolationMode Interpolation;
		public uint Compression;
		public int BitsDepth;
		public MPEGFormat Format;
		public TVNorm Norm;
		public AspectRatio Aspect;
		public bool FieldEnc;
		public VideoParamEx VideoParamEx;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct VideoParamEx
	{
		public bool TwoPass;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct AudioParam
	{
		public uint FourCC;
		public int SampleRate;
		public int Channels;
		public int Bitrate;
		public bool IsVBR;
		public int MaxBitrate;
		public int BitsPerSample;
		public AudioParamEx AudioParamEx;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct AudioParamEx
	{
		public bool TwoPass;
	}

	/// <summary>
	/// Tags written into the output, each a zero-terminated wide-character string.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct MetaDataInfo
	{
		public char[] Title;
		public char[] Artist;
		public char[] TrackNumber;
		public char[] Album;
		public char[] Year;
		public char[] Genre;
		public char[] Publisher;
	}

	/// <summary>
	/// Style of burnt-in subtitle text. BOOL fields are ints, colours are COLORREF values.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct SubPicStyle
	{
		public int bUseDefaultStype;
		public char[] szFontName;
		public int nFountSize;
		public uint uStyle;
		public int Color;
		public int bShadow;
		public SHADOWPARAM paramShadow;
		public int nHalation;
		public int crHalation;
		public int bIsUseOutline;
		public int nOutLineWidth;
		public int crOutLineColor;
		public int nAngle;
		public int nLeftTopX;
		public int nLeftTopY;
		public int nToVideoPicDis;
		public SUBPCI_DISTANCE_MODE eSubpicDistanceMode;
	}

	/// <summary>
	/// Shadow of subtitle text; handed through to the engine unread.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct SHADOWPARAM
	{
	}

	/// <summary>
	/// How the subtitle distance to the picture is measured; handed through unread.
	/// </summary>
	public enum SUBPCI_DISTANCE_MODE
	{
	}
}
