using System.IO;

namespace Syromex.iTunes
{
	/// <summary>
	/// Byte order of the values in a library file: "hdfm"/"hdsm" read as written mean big endian,
	/// the reversed "mfdh"/"msdh" mean little endian.
	/// </summary>
	public enum Endian
	{
		Little,
		Big
	}

	/// <summary>
	/// A record of the library file that reads itself from a reader and writes itself back.
	/// </summary>
	public interface INode
	{
		bool Parse(BinaryReader reader, long length);

		bool Write(BinaryWriter writer);

		int Size { get; }
	}

	/// <summary>
	/// An item (track, playlist, album, artist, property) built over one node of the file.
	/// </summary>
	public interface IItem
	{
		INode Data { get; }
	}

	public delegate void NodeEventHandler(object sender, NodeEventArgs e);

	public delegate void WriteEventHandler(object sender, WriteEventArgs e);

	/// <summary>
	/// A record of a podcast subscription: 8-byte header (length, signature) and its data.
	/// </summary>
	public interface IDot
	{
		bool Write(BinaryWriter writer);

		string Signature { get; }

		int HeaderLength { get; }

		int DataLength { get; }
	}

	/// <summary>
	/// A subscription record that holds child records and is told when they change.
	/// </summary>
	public interface IDotContainer
	{
		void OnDotAdd(IDot value);

		void OnDotRemoved(IDot value);
	}

	/// <summary>
	/// Marks the subscription records with the 20-byte header.
	/// </summary>
	public interface IContent
	{
	}
}
