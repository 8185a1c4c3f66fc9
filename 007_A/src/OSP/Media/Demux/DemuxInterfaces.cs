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
		int DB(out IWM streams);
		int EB(out IWM streams);
		int FB(out IWM streams);
	}

	public interface IWM
	{
		int I();
		IDemuxedStream Z(int index);
	}
}
