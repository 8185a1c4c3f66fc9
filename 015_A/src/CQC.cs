/*
 * Loads one embedded resource, decoded through BQC, and reads length-prefixed UTF-16 strings from
 * it by byte offset, interning each one.
 */
#define TRACE
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace A
{
	internal class CQC
	{
		internal static readonly byte[] data;

		static CQC()
		{
			if (data == null)
			{
				string text = "Q2xlYW5XaXBlJA==";
				byte[] array = Convert.FromBase64String(text);
				text = Encoding.UTF8.GetString(array, 0, array.Length);
				Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(text);
				CQC.data = BQC.I(97L, manifestResourceStream);
			}
		}

		/// <summary>
		/// If the top bit is clear, the length is 1 byte. A prefix of 10 gives 14 bits over 2
		/// bytes, and 11 gives 30 bits over 4. The length counts bytes, so 0x81 0x04 means 260
		/// bytes (130 chars). Zero returns empty.
		/// </summary>
		internal static string I(int offset)
		{
			int length = 0;
			if ((CQC.data[offset] & 128) == 0)
			{
				length = (int) CQC.data[offset];
				offset++;
			}
			else if ((CQC.data[offset] & 64) == 0)
			{
				length = (int) ((CQC.data[offset] & -129) << 8);
				length |= (int) CQC.data[offset + 1];
				offset += 2;
			}
			else
			{
				length  = (int) ((CQC.data[offset] & -193) << 24);
				length |= (int) (CQC.data[offset + 1] << 16);
				length |= (int) (CQC.data[offset + 2] << 8);
				length |= (int) CQC.data[offset + 3];
				offset += 4;
			}
			if (length < 1) {
				return string.Empty;
			}
			string s = Encoding.Unicode.GetString(CQC.data, offset, length);
			return string.Intern(s);
		}
	}
}
