using System.IO;
using System.Runtime.InteropServices.ComTypes;

namespace Ws.Xs.ComTypes
{
	/// <summary>
	/// The obfuscated names of Syromex.COM's stream provider, file provider and folder consumer.
	/// </summary>
	public class ILK : Syromex.COM.ComIStreamProvider
	{
		public ILK(IStream stream, string fileName, bool ownsStream) : base(stream, fileName, ownsStream)
		{
		}
	}

	public class ELK : Syromex.COM.ComFileProvider
	{
		public ELK(string fileName) : base(fileName)
		{
		}
	}

	public class ALK : Syromex.COM.ComDirectoryConsumer
	{
		public ALK(DirectoryInfo directory) : base(directory)
		{
		}
	}
}
