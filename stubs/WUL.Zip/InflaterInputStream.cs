// Stands in for the WUL library's WUL.Zip.Compression.Streams.InflaterInputStream: SharpZipLib's
// (WUL.Zip is SharpZipLib under another name), inflating a zlib stream read from another stream.
using System.IO;

namespace WUL.Zip.Compression.Streams
{
	public class InflaterInputStream : ICSharpCode.SharpZipLib.Zip.Compression.Streams.InflaterInputStream
	{
		public InflaterInputStream(Stream baseInputStream) : base(baseInputStream)
		{
		}
	}
}
