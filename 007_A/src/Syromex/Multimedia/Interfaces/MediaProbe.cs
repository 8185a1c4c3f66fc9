using System;
using System.Runtime.InteropServices;

namespace Syromex.Multimedia.Interfaces
{
	/// <summary>
	/// Probe result of the decode engine for one file: header values and its programs.
	/// </summary>
	public interface IMediaInfo
	{
		uint GetFourCC();
		string GetFileName();
		string GetDescription();
		double GetMediaLength();
		int GetBitrate();
		IProgramInfos GetPrograms();
	}

	/// <summary>
	/// Tag values an engine probe may carry besides the stream layout.
	/// </summary>
	public interface IMetaDataInfo
	{
		string GetTitle();
		string GetArtist();
		string GetTrackNumber();
		string GetAlbum();
		string GetYear();
		string GetGenre();
		string GetPublisher();
	}

	public interface IProgramInfos
	{
		int GetCount();
		IProgramInfo GetItem(int index);
	}

	public interface IProgramInfo
	{
		int GetID();
		double GetMediaLength();
		int GetBitrate();
		int GetVideoStreamInfos(out IStreamInfos streams);
		int GetAudioStreamInfos(out IStreamInfos streams);
		int GetSubPicStreamInfos(out IStreamInfos streams);
	}

	public interface IStreamInfos
	{
		int GetCount();
		IStreamInfo GetItem(int index);
	}

	/// <summary>
	/// One probed stream. GetVideoInfo and GetAudioInfo point at a CWSVideoInfo or CWSAudioInfo
	/// owned by the engine.
	/// </summary>
	public interface IStreamInfo
	{
		AV_STREAM_TYPE GetType();
		int GetID();
		uint GetFourCC();
		string GetName();
		string GetDescription();
		double GetLength();
		int GetBitRate();
		IntPtr GetAudioInfo();
		IntPtr GetVideoInfo();
		string GetLanguageDesc();
	}

	/// <summary>
	/// A subtitle stream that reports its language and kind itself.
	/// </summary>
	public interface ISubPicStreamInfo
	{
		SubPicType GetSubPicType();
		int GetID();
		uint GetFourCC();
		string GetLanguage();
		string GetDescription();
	}

	public enum AV_STREAM_TYPE
	{
		VIDEO = 2,
		AUDIO = 3,
		SUBPIC_INTERNAL = 4,
		SUBPIC_EXTERNAL = 5,
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct CWSVideoInfo
	{
		public int Width;
		public int Height;
		public double FrameRate;
		public int TotalFrames;
		public int xratio;
		public int yratio;
		public uint Compression;
		public int BitsDepth;
		public MEDIA_CAPABILITIES CapsFlag;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct CWSAudioInfo
	{
		public int SampleRate;
		public int Channels;
		public int BitSperSample;
		public int ByteSperSecond;
		public MEDIA_CAPABILITIES CapsFlag;
	}
}
