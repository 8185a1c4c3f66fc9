/*
 * Holds one video stream's description on top of MediaStreamInfo: frame size, frame rate and frame
 * count, xratio, yratio, compression, bit depth and capability flags. The values come either from
 * a CWSVideoInfo marshaled from native memory or from another IMediaVideoInfo. The private setters
 * keep them fixed after construction.
 */
using Syromex.Multimedia.Interfaces;

namespace Syromex.Multimedia
{
	public class MediaVideoInfo : MediaStreamInfo, IMediaVideoInfo
	{
		public MediaVideoInfo(IStreamInfo streamInfo, CWSVideoInfo source) : base(streamInfo)
		{
			Width		= source.Width;
			Height		= source.Height;
			FrameRate	= source.FrameRate;
			TotalFrames	= source.TotalFrames;
			xratio		= source.xratio;
			yratio		= source.yratio;
			Compression	= source.Compression;
			BitsDepth		= source.BitsDepth;
			CapsFlag		= source.CapsFlag;
		}
		/// <summary>
		/// MediaVideoInfos uses this copy constructor; the base call copies the id, FourCC, codec
		/// text, bitrate and length before the video fields.
		/// </summary>
		public MediaVideoInfo(IMediaVideoInfo streamInfo):base(streamInfo)
		{
			Width		= streamInfo.Width;
			Height		= streamInfo.Height;
			FrameRate	= streamInfo.FrameRate;
			TotalFrames	= streamInfo.TotalFrames;
			xratio		= streamInfo.xratio;
			yratio		= streamInfo.yratio;
			Compression	= streamInfo.Compression;
			BitsDepth		= streamInfo.BitsDepth;
			CapsFlag		= streamInfo.CapsFlag;
		}

		#region IMediaVideoInfo Support

		public int Width
		{
			get;
			private set;
		}

		public int Height
		{
			get;
			private set;
		}

		public double FrameRate
		{
			get;
			private set;
		}

		public int TotalFrames
		{
			get;
			private set;
		}

		public int xratio
		{
			get;
			private set;
		}

		public int yratio
		{
			get;
			private set;
		}

		public uint Compression
		{
			get;
			private set;
		}

		public int BitsDepth
		{
			get;
			private set;
		}
		
		public MEDIA_CAPABILITIES CapsFlag
		{
			get;
			private set;
		}
		#endregion
	}
}
