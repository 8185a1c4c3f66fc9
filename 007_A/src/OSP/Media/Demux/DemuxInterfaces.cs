using System;
using A;

namespace OSP.Media.Demux
{
	/// <summary>
	/// Programs of a probed file, counted and fetched by index.
	/// </summary>
	public interface IDemuxPrograms
	{
		int GetCount();
		IDemuxProgram GetProgram(int index);
	}

	/// <summary>
	/// One program: id, length in seconds, bitrate, and its video, audio and subtitle streams.
	/// </summary>
	public interface IDemuxProgram
	{
		int GetId();
		double GetLength();
		int GetBitrate();
		int GetVideoStreams(out IDemuxStreams streams);
		int GetAudioStreams(out IDemuxStreams streams);
		int GetSubtitleStreams(out IDemuxStreams streams);
	}

	public interface IDemuxStreams
	{
		int GetCount();
		IDemuxedStream GetStream(int index);
	}
}
