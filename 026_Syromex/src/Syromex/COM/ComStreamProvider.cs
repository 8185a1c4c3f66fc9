using System;
using System.IO;

namespace Syromex.COM
{
	/// <summary>
	/// Serves a media file to the decode engine from a .NET stream. When ownsStream is true the
	/// stream is closed on Dispose.
	/// </summary>
	public class ComStreamProvider : IComFileProvider, IDisposable
	{
		private Stream stream;
		private readonly bool ownsStream;

		public ComStreamProvider(Stream stream, string fileName, bool ownsStream)
		{
			this.stream = stream;
			this.FileName = fileName;
			this.ownsStream = ownsStream;
		}

		public string FileName { get; private set; }

		public void Dispose()
		{
			Stream stream = this.stream;
			this.stream = null;
			if (this.ownsStream && stream != null)
			{
				stream.Close();
			}
		}
	}

	/// <summary>
	/// A COM object that tells how its class is registered; None for one that is not registered.
	/// </summary>
	public interface IComObjectRegistration
	{
		ComRegistrationConnectionType ConnectionType { get; }
	}

	public enum ComRegistrationConnectionType
	{
		None
	}
}
