namespace ZALRELIN.Device
{
	/// <summary>
	/// The tags of a media file (artist, album, genre, year).
	/// </summary>
	public interface IBaseMetaInfo
	{
		string Artist { get; set; }

		string Album { get; set; }

		string Genre { get; set; }

		int Year { get; set; }
	}
}
