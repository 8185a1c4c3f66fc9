using System;

namespace Syromex.iTunes
{
	/// <summary>
	/// Represents an iTunes track: an "htim" node whose header holds the fixed fields and whose
	/// "hohm" children hold the text properties.
	/// </summary>
	public class Track : IItem
	{
		/// <summary>
		/// Dates are stored as unsigned seconds since 1904-01-01 in local time; 0 means no date.
		/// </summary>
		private static readonly DateTime MacEpoch = new DateTime(1904, 1, 1, 0, 0, 0, DateTimeKind.Local);

		private NodeContainer data;
		private PropertyCollection properties;
		private Endian endian;

		/// <summary>
		/// The library this track belongs to; the track collection sets it.
		/// </summary>
		internal iTunesLibrary owner;

		/// <summary>
		/// Initializes a new instance of the class based on the specified "htim" node.
		/// </summary>
		public Track(NodeContainer node, Endian endian, int headLength)
		{
			this.endian = endian;
			this.data = iTunesLibrary.ConvertNodeContainer(node, "htim");
			this.properties = new PropertyCollection(this.data, endian);
		}

		/// <summary>
		/// Builds a new track of a media file.
		/// </summary>
		internal Track(int id, ulong pid, string name, Endian endian, string path, int size,
			int totalTime, short bitRate, int sampleRate, short year, int mediaKind, int headLength)
			: this(id, pid, name, endian, mediaKind, headLength)
		{
			// An empty path is not stored; the file path and its location are the same path.
			if (!string.IsNullOrEmpty(path))
			{
				properties.Add(HohmKind.Path, path);
				properties.Add(HohmKind.Location, path);
			}
			DateModified = DateTime.Now;
			DateAdded = DateTime.Now;
			EndianAwareBinaryWriter.WriteInt(data.Header, 24, size, endian);
			EndianAwareBinaryWriter.WriteInt(data.Header, 28, totalTime, endian);
			EndianAwareBinaryWriter.Write(data.Header, 40, year, endian);
			EndianAwareBinaryWriter.Write(data.Header, 44, bitRate, endian);
			EndianAwareBinaryWriter.WriteInt(data.Header, 48, sampleRate, endian);
		}

		/// <summary>
		/// Builds a new podcast track: the feed address is both its feed and its location.
		/// </summary>
		internal Track(int id, ulong pid, string name, Endian endian, string location, string feedURL, int mediaKind, int headLength)
			: this(id, pid, name, endian, mediaKind, headLength)
		{
			properties.Add(HohmKind.FeedURL, feedURL);
			properties.Add(HohmKind.Location, location);
		}

		private Track(int id, ulong pid, string name, Endian endian, int mediaKind, int headLength)
		{
			this.endian = endian;
			this.data = new NodeContainer("htim", new byte[headLength]);
			this.properties = new PropertyCollection(this.data, endian);
			EndianAwareBinaryWriter.WriteInt(data.Header, 4, id, endian);
			// 1 at offset 8 marks the track as one to show and play.
			EndianAwareBinaryWriter.WriteInt(data.Header, 8, 1, endian);
			EndianAwareBinaryWriter.Write(data.Header, 116, pid, endian);
			EndianAwareBinaryWriter.WriteInt(data.Header, 616, mediaKind, endian);
			properties.Add(HohmKind.MediaTitle, name);
		}

		public int Id
		{
			get { return EndianAwareBinaryReader.ReadInt32(data.Header, 4, endian); }
		}

		/// <summary>
		/// Gets the persistent id.
		/// </summary>
		public ulong Pid
		{
			get { return EndianAwareBinaryReader.ReadUInt64(data.Header, 116, endian); }
		}

		/// <summary>
		/// Gets the file size in bytes, stored in 32 unsigned bits.
		/// </summary>
		public long Size
		{
			get { return EndianAwareBinaryReader.ReadUInt32(data.Header, 24, endian); }
		}

		/// <summary>
		/// Gets the play time in milliseconds.
		/// </summary>
		public int TotalTime
		{
			get { return EndianAwareBinaryReader.ReadInt32(data.Header, 28, endian); }
		}

		public short Year
		{
			get { return EndianAwareBinaryReader.ReadInt16(data.Header, 40, endian); }
		}

		public bool IsCompilation
		{
			get { return EndianAwareBinaryReader.ReadUInt16(data.Header, 70, endian) > 0; }
		}

		public DateTime DateModified
		{
			get { return ReadDate(20); }
			set { WriteDate(20, value); }
		}

		public DateTime DateAdded
		{
			get { return ReadDate(108); }
			set { WriteDate(108, value); }
		}

		/// <summary>
		/// Gets the media kind; see <see cref="Syromex.iTunes.MediaKind"/>.
		/// </summary>
		public int MediaKind
		{
			get { return EndianAwareBinaryReader.ReadInt32(data.Header, 616, endian); }
		}

		public string Name
		{
			get { return properties.GetStringValue(HohmKind.MediaTitle); }
		}

		public string Path
		{
			get { return properties.GetStringValue(HohmKind.Path); }
		}

		public string Album
		{
			get { return properties.GetStringValue(HohmKind.Album); }
		}

		public string Artist
		{
			get { return properties.GetStringValue(HohmKind.Artist); }
		}

		public string Genre
		{
			get { return properties.GetStringValue(HohmKind.Genre); }
		}

		public PropertyCollection Properties
		{
			get { return properties; }
		}

		public INode Data
		{
			get { return data; }
		}

		private DateTime ReadDate(int offset)
		{
			uint seconds = EndianAwareBinaryReader.ReadUInt32(data.Header, offset, endian);
			return seconds == 0 ? DateTime.MinValue : MacEpoch.AddSeconds(seconds);
		}

		private void WriteDate(int offset, DateTime value)
		{
			uint seconds = value == DateTime.MinValue ? 0 : (uint)(value.ToLocalTime() - MacEpoch).TotalSeconds;
			EndianAwareBinaryWriter.Write(data.Header, offset, seconds, endian);
		}
	}
}
