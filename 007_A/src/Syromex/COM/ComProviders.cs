using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Syromex.COM
{
	/// <summary>
	/// A media file the decode engine reads, handed over by path or by stream.
	/// </summary>
	public interface IComFileProvider : A.IEngineFileProvider
	{
	}

	/// <summary>
	/// A folder the encode engine writes its output files into.
	/// </summary>
	public interface IComDirectoryConsumer : A.IEngineDirectoryConsumer
	{
	}

	public class ComFileProvider : IComFileProvider
	{
		public ComFileProvider(string fileName)
		{
			this.FileName = fileName;
		}

		public string FileName { get; private set; }
	}

	/// <summary>
	/// Serves a media file from a COM stream. When ownsStream is true the stream is released on
	/// Dispose.
	/// </summary>
	public class ComIStreamProvider : IComFileProvider, IDisposable
	{
		private IStream stream;
		private readonly bool ownsStream;

		public ComIStreamProvider(IStream stream, string fileName, bool ownsStream)
		{
			this.stream = stream;
			this.FileName = fileName;
			this.ownsStream = ownsStream;
		}

		public string FileName { get; private set; }

		public void Dispose()
		{
			IStream stream = this.stream;
			this.stream = null;
			if (this.ownsStream && stream != null)
			{
				COMHelper.DisposeComObject(stream);
			}
		}
	}

	public class ComDirectoryConsumer : IComDirectoryConsumer
	{
		public ComDirectoryConsumer(DirectoryInfo directory)
		{
			this.Directory = directory;
		}

		public DirectoryInfo Directory { get; private set; }
	}
}
