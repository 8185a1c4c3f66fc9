namespace Syromex.iTunes
{
	/// <summary>
	/// Represents an iTunes artist: a "hiim" node with its id and persistent id in the header and
	/// its name as a property.
	/// </summary>
	public class Artist : IItem
	{
		private NodeContainer data;
		private PropertyCollection properties;
		private Endian endian;

		/// <summary>
		/// Initializes a new instance of the class based on the specified "hiim" node.
		/// </summary>
		public Artist(NodeContainer node, Endian endian, int headLength)
		{
			this.endian = endian;
			this.data = iTunesLibrary.ConvertNodeContainer(node, "hiim");
			this.properties = new PropertyCollection(this.data, endian);
		}

		internal Artist(int id, ulong pid, string name, Endian endian, int headLength)
		{
			this.endian = endian;
			this.data = new NodeContainer("hiim", new byte[headLength]);
			this.properties = new PropertyCollection(this.data, endian);
			EndianAwareBinaryWriter.WriteInt(data.Header, 4, id, endian);
			EndianAwareBinaryWriter.Write(data.Header, 8, pid, endian);
			// The kind byte of an artist record is 2.
			data.Header[16] = 2;
			properties.SafeSetStringValue(HohmKind.ArtisName, name);
		}

		public int Id
		{
			get { return EndianAwareBinaryReader.ReadInt32(data.Header, 4, endian); }
		}

		public string Name
		{
			get { return properties.GetStringValue(HohmKind.ArtisName); }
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
