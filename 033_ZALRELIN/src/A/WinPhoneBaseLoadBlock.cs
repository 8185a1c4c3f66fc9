/*
 * Parses the fixed header that starts each record in a byte array and stores its values for
 * subclasses. DB reads a 2-byte version, skips 6 more bytes when the version is negative, then
 * reads a 4-byte record size, a 1-byte kind, a 2-byte field count and a 4-byte value, and returns
 * the offset just past them. Subclasses call DB first, then parse fields and override EB to expose
 * the result.
 */
namespace A
{

	using System;

	internal class WinPhoneBaseLoadBlock<T0>
	{
		private short version;
		private int recordSize;
		private byte recordKind;
		private short fieldCount;
		private int reservedValue;
		private string name;

		public WinPhoneBaseLoadBlock(string name)
		{
			this.name = name;
		}

		protected virtual short I
		{
			get
			{
				return version;
			}
		}

		protected virtual int Z
		{
			get
			{
				return recordSize;
			}
		}

		protected virtual byte AB
		{
			get
			{
				return recordKind;
			}
		}

		protected virtual short BB
		{
			get
			{
				return fieldCount;
			}
		}

		protected virtual int CB
		{
			get
			{
				return reservedValue;
			}
		}

		public string FB
		{
			get
			{
				return name;
			}
		}

		public long MaxTimestamp
		{
			get
			{
				// Upper bound in milliseconds computed by HPL.I from the two constant dates;
				// subclasses ignore timestamps at or above it.
				return (long)HPL.I(new DateTime(9999, 12, 12), new DateTime(1970, 1, 1)).TotalMilliseconds;
			}
		}

		public virtual int DB(byte[] data, int offset)
		{
			// BitConverter reads in the machine's byte order. Example: a non-negative version
			// makes the header 13 bytes long, a negative one 19.
			version = BitConverter.ToInt16(data, offset);
			offset += 2;
			if (version < 0)
			{
				offset += 6;
			}
			recordSize = BitConverter.ToInt32(data, offset);
			offset += 4;
			recordKind = data[offset];
			offset++;
			fieldCount = BitConverter.ToInt16(data, offset);
			offset += 2;
			reservedValue = BitConverter.ToInt32(data, offset);
			offset += 4;
			return offset;
		}

		internal virtual T0 EB
		{
			get
			{
				return default(T0);
			}
		}
	}

}
