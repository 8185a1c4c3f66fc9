using System;
using System.Runtime.InteropServices;
using Syromex.COM;

namespace Syromex.Multimedia.Interfaces
{
	/// <summary>
	/// The decode engine's manager: probes files, makes decoders and thumbnails.
	/// </summary>
	public interface IPlayDecMgr
	{
		IMediaInfo FastGetMediaInfo(string mediaPath, IComFileProvider source, DEC_MODEL mode);
		IMediaInfo GetMediaInfo(string mediaPath, IComFileProvider source, DEC_MODEL mode);
		IPlayMediaDecoder CreateMediaDecoder(string mediaPath, IComFileProvider source, DecParam videoDecParam, DecParam audioDecParam, DEC_MODEL mode);
		IDibImage GetThumbnail(string mediaPath, IComFileProvider source, DecParam videoDecParam, DEC_MODEL mode, double pickTime, bool removeBlackPicture);
	}

	/// <summary>
	/// An open decoder; each getter returns 0 and the stream, or an error result.
	/// </summary>
	public interface IPlayMediaDecoder
	{
		int GetVideoStream(out IMediaStream stream);
		int GetAudioStream(out IMediaStream stream);
	}

	/// <summary>
	/// A decoded audio or video stream of the engine, handed from one stage of a chain to the next.
	/// </summary>
	public interface IMediaStream
	{
	}

	/// <summary>
	/// A device-independent bitmap of the engine. A positive height means the rows are stored
	/// bottom-up, as in a BITMAPINFOHEADER.
	/// </summary>
	public interface IDibImage
	{
		int GetWidth();
		int GetHeight();
		int GetBitCount();
		int GetStride();
		int GetImageSize();
		IntPtr GetBits();
	}

	/// <summary>
	/// Which program and tracks a decoder opens; -1 in Track or SubTrack means none. Size holds
	/// the marshalled size for the engine to check.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class DecParam
	{
		public int Size;
		public int ProgramID;
		public int Track;
		public int SubTrack;
		public bool DirectCopy;
	}
}

namespace Syromex.Multimedia
{
	using Syromex.Multimedia.Interfaces;

	/// <summary>
	/// Managed copy of a bitmap that can travel between processes.
	/// </summary>
	public interface IMarshalBitmapData : A.IManagedBitmapData
	{
	}

	public interface IMediaSource
	{
	}

	public interface IVideoSource
	{
		IMediaStream VideoStream { get; }
	}

	public interface IAudioSource
	{
		IMediaStream AudioStream { get; }
	}
}
