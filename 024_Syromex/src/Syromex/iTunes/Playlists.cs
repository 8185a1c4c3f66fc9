using System.Collections;
using System.Collections.Generic;

namespace Syromex.iTunes
{
	/// <summary>
	/// Represents an iTunes playlist: an "hpim" node whose header holds its counts, flags, kind and
	/// persistent id, with its title and smart criteria as properties and its entries as "hptm"
	/// children.
	/// </summary>
	public class Playlist : IItem
	{
		private NodeContainer data;
		private PropertyCollection properties;
		private PlaylistItemCollection items;
		private Endian endian;

		/// <summary>
		/// Initializes a new instance of the class based on the specified "hpim" node.
		/// </summary>
		public Playlist(NodeContainer node, Endian endian, int headLength)
		{
			this.endian = endian;
			this.data = iTunesLibrary.ConvertNodeContainer(node, "hpim");
			this.properties = new PropertyCollection(this.data, endian);
			this.items = new PlaylistItemCollection(this.data, endian);
		}

		/// <summary>
		/// Builds a new, empty playlist with the specified persistent id and title.
		/// </summary>
		internal Playlist(ulong id, string name, Endian endian, int headLength)
			: this(new NodeContainer("hpim", new byte[headLength]), endian, headLength)
		{
			EndianAwareBinaryWriter.Write(data.Header, 428, id, endian);
			properties.SafeSetStringValue(HohmKind.PlaylistTitle, name);
		}

		/// <summary>
		/// Gets the persistent id.
		/// </summary>
		public ulong Id
		{
			get { return EndianAwareBinaryReader.ReadUInt64(data.Header, 428, endian); }
		}

		public string Name
		{
			get { return properties.GetStringValue(HohmKind.PlaylistTitle); }
		}

		/// <summary>
		/// Any nonzero byte at offset 10 marks the master playlist.
		/// </summary>
		public bool IsMaster
		{
			get { return data.Header[10] > 0; }
		}

		/// <summary>
		/// The built-in kind (4 music, 2 movies, 10 podcasts...) is byte 557, or byte 558 when 557
		/// is zero; 0 means a playlist that is not built in.
		/// </summary>
		public int DistinguishedKind
		{
			get
			{
				byte value = data.Header[557];
				if (value == 0)
					value = data.Header[558];
				return value;
			}
		}

		public PlaylistKind Kind
		{
			get
			{
				if (IsMaster)
					return PlaylistKind.Library;
				if (DistinguishedKind != 0)
					return PlaylistKind.BasicPlaylist;
				if (properties.GetBytesValue(HohmKind.SmartCriteria).Length > 0)
					return PlaylistKind.SmartPlaylist;
				return PlaylistKind.Common;
			}
		}

		public PlaylistItemCollection Items
		{
			get { return items; }
		}

		public INode Data
		{
			get { return data; }
		}

		/// <summary>
		/// The entries of one playlist; the header of the playlist holds their count at offset 4.
		/// </summary>
		public class PlaylistItemCollection : IEnumerable
		{
			private NodeContainer data;
			private Endian endian;
			private List<PlaylistItem> items = new List<PlaylistItem>();

			internal PlaylistItemCollection(NodeContainer data, Endian endian)
			{
				this.data = data;
				this.endian = endian;
				foreach (INode node in data.Children)
				{
					if (node is NodeContainer && ((NodeContainer)node).Signature == "hptm")
						items.Add(new PlaylistItem((NodeContainer)node, endian));
				}
			}

			public int Count
			{
				get { return items.Count; }
			}

			public PlaylistItem this[int index]
			{
				get { return items[index]; }
			}

			public bool Remove(PlaylistItem item)
			{
				if (!items.Remove(item))
					return false;
				data.Children.Remove(item.Data);
				EndianAwareBinaryWriter.WriteInt(data.Header, 4, items.Count, endian);
				return true;
			}

			public IEnumerator GetEnumerator()
			{
				return items.GetEnumerator();
			}
		}
	}

	/// <summary>
	/// One entry of a playlist: an "hptm" node whose header holds the id of its track at offset 12.
	/// </summary>
	public class PlaylistItem
	{
		private NodeContainer data;
		private Endian endian;

		internal PlaylistItem(NodeContainer node, Endian endian)
		{
			this.endian = endian;
			this.data = node;
		}

		public int TrackId
		{
			get { return EndianAwareBinaryReader.ReadInt32(data.Header, 12, endian); }
		}

		public INode Data
		{
			get { return data; }
		}
	}
}
