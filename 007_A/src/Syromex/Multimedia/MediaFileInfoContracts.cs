namespace Syromex.Multimedia
{
	/// <summary>
	/// Managed snapshot of a probed file (MediaFileInfo).
	/// </summary>
	public interface IMediaFileInfo
	{
		uint FourCC { get; }
		string FileName { get; }
		string Description { get; }
		int Bitrate { get; }
		double Length { get; }
		IMediaProgramInfos Programs { get; }
		IMediaVideoInfo DefaultVideoStream { get; }
		IMediaAudioInfo DefaultAudioStream { get; }
		string Title { get; }
		string Artist { get; }
		string TrackNumber { get; }
		string Album { get; }
		string Year { get; }
		string Genre { get; }
		string Publisher { get; }
	}

	public interface IMediaProgramInfos
	{
		int Count { get; }
		IMediaProgramInfo this[int index] { get; }
	}

	public interface IMediaProgramInfo
	{
		int ID { get; }
		double Length { get; }
		int Bitrate { get; }
		IMediaVideoInfos VideoStreams { get; }
		IMediaAudioInfos AudioStreams { get; }
		IMediaSubPicInfos SubPicStreams { get; }
	}

	public interface IMediaStreamInfos
	{
		int Count { get; }
		IMediaStreamInfo this[int index] { get; }
	}

	public interface IMediaVideoInfos : IMediaStreamInfos
	{
		new IMediaVideoInfo this[int index] { get; }
	}

	public interface IMediaAudioInfos : IMediaStreamInfos
	{
		new IMediaAudioInfo this[int index] { get; }
	}

	public interface IMediaSubPicInfos : IMediaStreamInfos
	{
		new IMediaSubPicInfo this[int index] { get; }
	}

	public interface IMediaStreamInfo
	{
		int Id { get; }
		uint FourCC { get; }
		string CodecName { get; }
		string CodecDescription { get; }
		int Bitrate { get; }
		double Length { get; }
	}

	public interface IMediaVideoInfo : IMediaStreamInfo
	{
		int Width { get; }
		int Height { get; }
		double FrameRate { get; }
		int TotalFrames { get; }
		int xratio { get; }
		int yratio { get; }
		uint Compression { get; }
		int BitsDepth { get; }
		MEDIA_CAPABILITIES CapsFlag { get; }
	}

	public interface IMediaAudioInfo : IMediaStreamInfo
	{
		int SampleRate { get; }
		int Channels { get; }
		int BitSperSample { get; }
		int ByteSperSecond { get; }
		MEDIA_CAPABILITIES CapsFlag { get; }
	}

	public interface IMediaSubPicInfo : IMediaStreamInfo
	{
		SubPicType SubPicType { get; }
		string Language { get; }
	}
}
