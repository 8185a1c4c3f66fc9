using System;
using System.Text;

namespace Syromex.iTunes
{
	/// <summary>
	/// Represents an iTunes Property. Properties, containing the header, "hohm" and child, are used to associate, sort, and display different types of data within an iTunes item.
	/// </summary>
	public class Property : Hohm, IItem
	{
		/// <summary>
		/// Initializes a new instance of the class based on the specified node.
		/// </summary>
		public Property(INode node, Endian endian) : base(node, endian)
		{
		}

		/// <summary>
		/// Initializes a new instance of the class based on the specified container, and the type , encoding of the string value, as well as the endian used in this property.
		/// </summary>
		public Property(HohmKind kind, PropertyEncoding encodingFlag, string value, Endian endian)
			: base(kind, 2, 0, endian)
		{
			SetStringValue(encodingFlag, value);
		}

		/// <summary>
		/// Initializes a new instance of the class based on the specified container, and the type , as well as the endian used in this property.
		/// </summary>
		public Property(HohmKind type, byte[] data, Endian endian)
			: base(type, 0, 0, endian)
		{
			SetBytesValue(data);
		}

		/// <summary>
		/// Sets the string value of this property, to the specified value.
		/// </summary>
		public void SetStringValue(string value)
		{
			SetStringValue(ReadEncoding(), (string)value);
		}

		/// <summary>
		/// The first child holds the encoded value: encoding id at offset 0, byte length at offset
		/// 4, and the text in the last length bytes.
		/// </summary>
		internal UnknownNode Content
		{
			get
			{
				if (this.data.Children.Count <= 0)
					throw new InvalidOperationException();
				UnknownNode node = (UnknownNode)this.data.Children[0];
				if (node == null)
					throw new InvalidOperationException();
				return node;
			}
		}

		/// <summary>
		/// Gets the string value of this property.
		/// </summary>
		public string GetStringValue()
		{
			UnknownNode node = Content;
			int length = EndianAwareBinaryReader.ReadInt32(node.Data, 4, endian);
			// The text is taken from the end of the data, so the 16-byte prefix may grow without
			// breaking reads as long as the length field is correct.
			return GetEncoding(ReadEncoding()).GetString(node.Data, node.Data.Length - length, length);
		}

		/// <summary>
		/// Sets the binary value of this property, to the specified value.
		/// </summary>
		public void SetBytesValue(byte[] value)
		{
			if (this.data != null && this.data.Children.Count > 0)
			{
				UnknownNode node = (UnknownNode)this.data.Children[0];
				if (node != null)
				{
					node.Data = value;
					return;
				}
			}
			UnknownNode node2 = new UnknownNode(value);
			this.data.Children.Add(node2);
		}

		/// <summary>
		/// Gets the binary value of this property.
		/// </summary>
		public byte[] GetBytesValue()
		{
			if (this.data != null && this.data.Children.Count > 0)
			{
				UnknownNode node = (UnknownNode)this.data.Children[0];
				if (node != null)
					return (byte[])node.Data.Clone();
			}
			return new byte[0];
		}

		#region Helper

		/// <summary>
		/// Reads the property encoding during to the parsing of content.
		/// </summary>
		private PropertyEncoding ReadEncoding()
		{
			return (PropertyEncoding)EndianAwareBinaryReader.ReadInt32(Content.Data, 0, this.endian);
		}

		/// <summary>
		/// Gets the suitable <see cref="Encoding"/> according to the <see cref="PropertyEncoding"/>.
		/// </summary>
		private Encoding GetEncoding(PropertyEncoding encoding)
		{
			switch (encoding)
			{
				case PropertyEncoding.ASCII:
					return Encoding.ASCII;
				case PropertyEncoding.Unicode:
					if (this.endian == Endian.Big)
						return Encoding.BigEndianUnicode;
					else
						return Encoding.Unicode;
				case PropertyEncoding.UTF8:
					return Encoding.UTF8;
				case PropertyEncoding.Windows1252:
					return Encoding.GetEncoding("windows-1252");
				default:
					// Unknown encoding ids fall back to the machine's ANSI code page, so results
					// can differ between systems.
					return Encoding.Default;
			}
		}

		/// <summary>
		/// Sets the string value of this property, depending on the specified encoding and the string value.
		/// </summary>
		public void SetStringValue(PropertyEncoding encodingFlag, string value)
		{
			byte[] valueBytes;
			//在ios5 中,写入windows1252时,ipod不按windows1252编码解码,因此需要自动转化为unicode编码
			if (encodingFlag == PropertyEncoding.Windows1252)
			{
				encodingFlag = PropertyEncoding.Unicode;
				valueBytes = GetEncoding(encodingFlag).GetBytes(value);
			}
			else
				valueBytes = GetEncoding(encodingFlag).GetBytes(value);

			// Header of 16 bytes: encoding id and byte length in the first eight; the other eight
			// are left zero. For "ab" as UTF-16 this gives 4 + 16 = 20 bytes.
			int numberLength = 16;
			byte[] contentBytes = new byte[valueBytes.Length + numberLength];
			EndianAwareBinaryWriter.WriteInt(contentBytes, 0, (int)encodingFlag, endian);
			EndianAwareBinaryWriter.WriteInt(contentBytes, 4, valueBytes.Length, endian);

			Array.Copy(valueBytes, 0, contentBytes, numberLength, valueBytes.Length);

			// Replaces the existing content node, so the property keeps a single child.
			if (this.data.Children.Count > 0)
			{
				UnknownNode node = (UnknownNode)this.data.Children[0];
				node.Data = contentBytes;
			}
			else
			{
				UnknownNode node = new UnknownNode(contentBytes);
				this.data.Children.Add(node);
			}
		}
		#endregion

		/// <summary>
		/// Wraps each "hohm" child to inspect its kind; the first matching kind wins, and an empty
		/// string is returned if none matches.
		/// </summary>
		public static string GetHohmChildValue(NodeContainer data, HohmKind type, Endian endian)
		{
            foreach (INode node in data.Children)
            {
                if (node is NodeContainer)
                {
                    NodeContainer nodeContainer = (NodeContainer)node;
                    if (nodeContainer.Signature == "hohm")
                    {
                        Property p = new Property(node, endian);

                        if (p.Kind == type)
                            return p.GetStringValue();
                    }
                }
            }
			return string.Empty;
		}
	}
}
