/*
 * Reads length-prefixed UTF-16 strings by byte offset from the table w. The static constructor
 * fills w once from a manifest resource, which it passes with 97 through DOL.I. Every non-empty
 * result is interned.
 */
using System.Reflection;
using System.IO;
using System.Text;

namespace A
{
	/// <summary>
	/// 从程序集嵌入资源中加载的字符串表。<br/>
	/// </summary>
	internal class EOL
	{
		internal static readonly byte[] w;

		static EOL()
		{
			if (w == null) {
				string resourceName = "V2luUGhvbmVCYWNrdXBEZXZpY2Uk";
				
				byte[] bytes = System.Convert.FromBase64String(resourceName);
				resourceName = Encoding.UTF8.GetString(bytes, 0, bytes.Length);

				Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
				w = DOL.I(97, stream);
			}
		}

		/// <summary>
		/// 读取指定偏移处带长度前缀的字符串。<br/>
		/// </summary>
		internal static string I(int offset)
		{
			int PayloadLength = 0;
			// The first byte sets the prefix size. Top bit clear gives a 1-byte length (0 to 127).
			// Top bits 10 give 14 bits over 2 bytes, so 0x81 0x02 is 258. Top bits 11 give 30 bits
			// over 4 bytes. The length counts bytes, not characters.
			if ((w[offset] & 0x80) == 0) {
				PayloadLength = w[offset];
				++offset;
			} else if ((w[offset] & 0x40) == 0) {
				PayloadLength = (w[offset] & ~0x80) << 8;
				PayloadLength |= w[offset + 1];
				offset += 2;
			} else {
				PayloadLength = (w[offset] & ~0xC0) << 24;
				PayloadLength |= w[offset + 1] << 16;
				PayloadLength |= w[offset + 2] << 8;
				PayloadLength |= w[offset + 3];
				offset += 4;
			}

			if (PayloadLength < 1) {
				return string.Empty;
			}

			string Payload = Encoding.Unicode.GetString(w, offset, PayloadLength);
			return string.Intern(Payload);
		}
	}
}
