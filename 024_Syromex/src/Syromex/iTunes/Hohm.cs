namespace Syromex.iTunes
{
	/// <summary>
	/// Represents Locations(file path on iPod relative to mount point), Playlist Titles, User-Entered Information, Sort Ordering and References to Child Atoms.
	/// </summary>
	public class Hohm
	{
		/// <summary>
		/// The underlying "hohm" node container.
		/// </summary>
		protected NodeContainer data;

		protected Endian endian;
		/// <summary>
		/// Initializes a new instance of the class based on the specified node.
		/// </summary>
		public Hohm(INode node, Endian endian)
		{
			this.endian = endian;
			data = iTunesLibrary.ConvertNodeContainer(node, "hohm");
		}

		/// <summary>
		/// Initializes a new instance of the class based on the specified type, Unkown1 and Unkown2.
		/// </summary>
		public Hohm(HohmKind type, int Unkown1, int Unkown2, Endian endian)
		{
			this.endian = endian;
			// Twelve header bytes: the kind at offset 0 and the two integers at offsets 4 and 8,
			// all in the given byte order.
			byte[] headerBytes = new byte[12];
			EndianAwareBinaryWriter.WriteInt(headerBytes, 0, (int)type, endian);
			EndianAwareBinaryWriter.WriteInt(headerBytes, 4, Unkown1, endian);
			EndianAwareBinaryWriter.WriteInt(headerBytes, 8, Unkown2, endian);
			data = new NodeContainer("hohm", headerBytes);
		}

		/// <summary>
		/// Gets the Atom identy.
		/// </summary>
		public HohmKind Kind
		{
			// Read from the header on each call, so it always reflects the stored bytes.
			get { return (HohmKind)EndianAwareBinaryReader.ReadInt32(data.Header, 0, endian); }
		}

		/// <summary>
		/// Gets or Sets the Track Order.
		/// </summary>
		public int Order
		{
			get { return EndianAwareBinaryReader.ReadInt32(data.Header, 4, endian); }
			// Writes straight into the shared header array, so the change goes into the node
			// itself.
			set { EndianAwareBinaryWriter.WriteInt(data.Header, 4, value, endian); }
		}

		/// <summary>
		/// Gets the Unkown2.
		/// It has not known meaning yet.
		/// </summary>
		public int Unkown2
		{
			get { return EndianAwareBinaryReader.ReadInt32(data.Header, 8, endian); }
		}

		/// <summary>
		/// Gets the raw node data.
		/// </summary>
		public INode Data
		{
			get { return this.data; }
		}
	}
}
