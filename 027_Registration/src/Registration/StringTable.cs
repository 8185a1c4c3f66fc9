/*
 * Loads a byte table from an embedded resource once and returns strings from it by byte offset;
 * each entry is a length prefix followed by that many bytes of UTF-16 text.
 */
using  System;
using  System.Reflection;
using  System.IO;
using  System.Text;
using  System.Resources;
using  System.Security.Cryptography;

namespace Registration
{
	class StringTable
	{
		#region Static fields
		internal static readonly byte [] data;
		#endregion

		#region Static constructor
		static StringTable()
		{
			if (StringTable.data == null) {
				String s = "UmVnaXN0cmF0aW9uJA==";
				byte [] buf = Convert.FromBase64String(s);
				s = System.Text.Encoding.UTF8.GetString(buf, 0, buf.Length);
				Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(s);
				StringTable.data = MIJ.I(97L, stream);
			}
		}
		#endregion

		#region Static helpers
		internal static string Get(int  offset)
		{
			int size = 0;
			// A clear top bit means a one-byte length from 0 to 127.
			if ((StringTable.data[offset] & 0x80) == 0)
			{
				size = StringTable.data[offset];
				offset++;
			}
			else if ((StringTable.data[offset] & 0x40) == 0)
			{
				// Top bits 10 give a 14-bit length: bytes 0x81 0x02 yield 258.
				size = (StringTable.data[offset] & ~0x80) << 8;
				size |= StringTable.data[offset + 1];
				offset += 2;
			}
			else
			{
				// Top bits 11 give a 30-bit length read over four bytes.
				size = (StringTable.data[offset] & ~0xc0) << 24;
				size |= StringTable.data[offset + 1] << 16;
				size |= StringTable.data[offset + 2] << 8;
				size |= StringTable.data[offset + 3];
				offset += 4;
			}
			if (size < 1)
			{
				return string.Empty;
			}
			// Size counts bytes, so 258 bytes decode to 129 UTF-16 code units.
			string s = System.Text.Encoding.Unicode.GetString(StringTable.data, offset, size);
			return string.Intern(s);
		}
		#endregion
	}
}
