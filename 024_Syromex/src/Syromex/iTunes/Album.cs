namespace Syromex.iTunes
{
	/// <summary>
	/// Represents an iTunes album: a "haim" node with its id, persistent id and kind in the header
	/// and its name, artists and feed address as properties.
	/// </summary>
	public class Album : IItem
	{
		private NodeContainer data;
		private PropertyCollection properties;
		private Endian endian;

		/// <summary>
		/// Initializes a new instance of the class based on the specified "haim" node.
		/// </summary>
		public Album(NodeContainer node, Endian endian, int headLength)
		{
			this.endian = endian;
			this.data = iTunesLibrary.ConvertNodeContainer(node, "haim");
			this.properties = new PropertyCollection(this.data, endian);
		}

		/// <summary>
		/// Builds a new album; trackId is the persistent id of its first track.
		/// </summary>
		internal Album(int id, ulong pid, ulong trackId, string name, Endian endian, string artist, string artist2, string url, int headLength)
		{
			this.endian = endian;
			this.data = new NodeContainer("haim", new byte[headLength]);
			this.properties = new PropertyCollection(this.data, endian);
			EndianAwareBinaryWriter.WriteInt(data.Header, 4, id, endian);
			EndianAwareBinaryWriter.Write(data.Header, 8, pid, endian);
			EndianAwareBinaryWriter.Write(data.Header, 20, trackId, endian);
			properties.SafeSetStringValue(HohmKind.AlbumName, name);
			properties.SafeSetStringValue(HohmKind.AlbumNodeArtist, artist);
			properties.SafeSetStringValue(HohmKind.AlbumNodeArtist2, artist2);
			properties.SafeSetStringValue(HohmKind.AlbumFeedURL, url);
		}

		public int Id
		{
			get { return EndianAwareBinaryReader.ReadInt32(data.Header, 4, endian); }
		}

		public AlbumKind Kind
		{
			get { return (AlbumKind)data.Header[16]; }
			set { data.Header[16] = (byte)value; }
		}

		public string FeedURL
		{
			get { return properties.GetStringValue(HohmKind.AlbumFeedURL); }
		}

		public PropertyCollection Properties
		{
			get { return properties; }
		}

		public INode Data
		{
			get { return data; }
		}
	}
}
