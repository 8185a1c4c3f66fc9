using System.IO;

namespace Syromex.Multimedia.MetaTags
{
	/// <summary>
	/// Reads the tags of a file from an open stream; the file's name tells its format.
	/// </summary>
	public static class StreamMetaFile
	{
		public static AbstractMetaFile Create(string fileName, Stream stream)
		{
			return AbstractMetaFile.Create(new StreamAbstractionProvider(fileName, stream));
		}
	}
}
