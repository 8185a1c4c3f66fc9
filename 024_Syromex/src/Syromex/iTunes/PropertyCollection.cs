namespace Syromex.iTunes
{
	/// <summary>
	/// Represents iTunes item's properties.
	/// </summary>
	public class PropertyCollection : NodePropertiesCollection
	{
		/// <summary>
		/// Initializes a new instance of the class based on the specified container containing all the properties and the endian used in the properties.
		/// </summary>
		public PropertyCollection(NodeContainer nodeContainer, Endian endian)
			: base(nodeContainer, "hohm", endian)
		{
		}

		protected override IItem InitItem(NodeContainer item)
		{
			return new Property( item , this.endian );
		}

		/// <summary>
		/// Adds a property to this collection, based on the specified property kind and the value.
		/// </summary>
		public void Add(HohmKind kind, string value)
		{
			// Feed links are stored as ASCII, file locations as UTF-8, and every other kind as
			// UTF-16 in the collection's byte order.
			PropertyEncoding encoding = PropertyEncoding.Unicode;
			if (kind == HohmKind.AlbumFeedURL || kind == HohmKind.FeedURL)
				encoding = PropertyEncoding.ASCII;
			else if (kind == HohmKind.Location)
				encoding = PropertyEncoding.UTF8;
			Property item = new Property(kind, encoding, value, this.endian);
			InnerAdd(item);
		}

		/// <summary>
		/// Adds a property to this collection, based on the specified property kind and the binary value.
		/// </summary>
		public void Add(HohmKind kind, byte[] value)
		{
			Property item = new Property(kind, value, this.endian);
			InnerAdd(item);
		}

		/// <summary>
		/// Searches the collection for the first property having the specified kind.
		/// </summary>
		public Property Find(HohmKind kind)
		{
      // The cast assumes that every item InitItem created is a Property.
      foreach (Property item in this)
      {
        if (item.Kind == kind)
          return item;
      }
			return null;
		}

		/// <summary>
		/// Gets the string value in the the first property having the specified kind.
		/// </summary>
		public string GetStringValue(HohmKind kind)
		{
			Property item = Find(kind);
			if (item != null)
				return item.GetStringValue();
			// A missing property and an empty value both give an empty string; use
			// TryGetStringValue to tell them apart.
			return string.Empty;
		}

		/// <summary>
		/// Removes the first property having the specified kind.
		/// </summary>
		public bool Remove(HohmKind kind)
		{
			Property item = Find(kind);
			return item != null && InnerRemove(item);
		}

		/// <summary>
		/// Gets the string value in the first property having the specified kind.
		/// </summary>
		/// <returns>True if is successful or False if the first property having the specified kind was not found.</returns>
		public bool TryGetStringValue(HohmKind kind, out string value)
		{
			Property item = Find(kind);
			if (item != null)
			{
				value = item.GetStringValue();
				return true;
			}
			value = string.Empty;
			return false;
		}

		/// <summary>
		/// Sets the string value of the first property having the specified kind.
		/// If the property not exist, create a new one and set the string value of it.
		/// </summary>
		public void SafeSetStringValue(HohmKind kind, string value)
		{
			// A null value is stored as an empty string, so the property is still created or
			// overwritten.
			if (value == null)
				value = string.Empty;
			// Keeps the existing property's encoding; only a new property gets the default
			// encoding chosen by Add.
			Property item = Find(kind);
			if (item != null)
				item.SetStringValue(value);
			else
				Add(kind, value);
		}

		/// <summary>
		/// Gets the binary value in the the first property having the specified kind.
		/// </summary>
		public byte[] GetBytesValue(HohmKind kind)
		{
			Property item = Find(kind);
			if (item != null)
				return item.GetBytesValue();
			// Returns a fresh empty array rather than null when the kind is missing.
			return new byte[0];
		}

		/// <summary>
		/// Gets the binary value in the first property having the specified kind.
		/// </summary>
		/// <returns>True if is successful or False if the first property having the specified kind was not found.</returns>
		public bool TryGetBytesValue(HohmKind kind, out byte[] value)
		{
			Property item = Find(kind);
			if (item != null)
			{
				value = item.GetBytesValue();
				return true;
			}
			value = null;
			return false;
		}

		/// <summary>
		/// Sets the binary value of the first property having the specified kind.
		/// If the property not exist, create a new one and set the binary value of it.
		/// </summary>
		public void SafeSetBytesValue(HohmKind kind, byte[] value)
		{
			// An existing property is overwritten even with null, but null never creates a new
			// one.
			Property item = Find(kind);
			if (item != null)
				item.SetBytesValue(value);
			else if (value != null)
				Add(kind, value);
		}
		/// <summary>
		/// Returns a value indicating whether this collection contains a property having the specified kind.
		/// </summary>
		public bool Contains(HohmKind kind)
		{
			return Find(kind) != null;
		}
	}
}
