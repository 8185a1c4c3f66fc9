namespace Helper.Interfaces
{
	/// <summary>
	/// Programs of a MediaInfo snapshot, counted and fetched by index.
	/// </summary>
	public interface IProgramCollection
	{
		int Count { get; }
		IProgramDescription this[int index] { get; }
	}

	public interface IProgramDescription
	{
		int ID { get; }
		double Length { get; }
		int Bitrate { get; }
		IVideoStreamCollection VideoStreams { get; }
		IAudioStreamCollection AudioStreams { get; }
		ISubtitleStreamCollection SubPicStreams { get; }
	}

	/// <summary>
	/// Any stream list, read as plain stream descriptions.
	/// </summary>
	public interface IStreamCollection
	{
		LZM this[int index] { get; }
	}

	public interface IVideoStreamCollection : IStreamCollection
	{
		int Count { get; }
		new MZM this[int index] { get; }
	}

	public interface IAudioStreamCollection : IStreamCollection
	{
		int Count { get; }
		new NZM this[int index] { get; }
	}

	public interface ISubtitleStreamCollection : IStreamCollection
	{
		int Count { get; }
		new A.ISubtitleStreamInfo this[int index] { get; }
	}

	/// <summary>
	/// Tag text of a file: software, title, copyright, track, comment, subject and genre.
	/// </summary>
	public interface IMediaTags
	{
		string GetSoftware();
		string GetTitle();
		string GetCopyright();
		string GetTrack();
		string GetComment();
		string GetSubject();
		string GetGenre();
	}
}
