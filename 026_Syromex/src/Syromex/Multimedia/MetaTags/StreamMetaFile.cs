using System.IO;

namespace Syromex.Multimedia.MetaTags
{
	/// <summary>
	/// Reads the tags of a file from an open stream; the file's name tells its format.
	/// </summary>
	public static class StreamMetaFile
	{
		public static TagLib.File Create(string fileName, Stream stream)
		{
			return TagLib.File.Create(new StreamAbstractionProvider(fileName, stream));
		}
	}
}
