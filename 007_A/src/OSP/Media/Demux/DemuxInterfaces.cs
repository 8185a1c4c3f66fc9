using System;
using A;

namespace OSP.Media.Demux
{
	/// <summary>
	/// Programs of a probed file, counted and fetched by index.
	/// </summary>
	public interface IDemuxPrograms
	{
		int I();
		IDemuxProgram Z(int index);
	}

	/// <summary>
	/// One program: id, length in seconds, bitrate, and its video, audio and subtitle streams.
	/// </summary>
	public interface IDemuxProgram
	{
		int Z();
		double AB();
		int BB();
		int DB(out IDemuxStreams streams);
		int EB(out IDemuxStreams streams);
		int FB(out IDemuxStreams streams);
	}

	public interface IDemuxStreams
	{
		int I();
		IDemuxedStream Z(int index);
	}
}
