using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace A
{
	internal class IFI
	{
		internal static readonly byte[] data;

		static IFI()
		{
			if (data == null)
			{
				string text = "TW9iaWxlRGV2aWNlJA==";
				byte[] ag = Convert.FromBase64String(text);
				text = Encoding.UTF8.GetString(ag, 0, ag.Length);
				Stream ah = Assembly.GetExecutingAssembly().GetManifestResourceStream(text);
				data = HFI.I(97L, ah);
			}
		}

		public IFI()
		{
		}

		/// <summary>
		/// A first byte below 0x80 is the length itself. High bits 10 join the low six bits with
		/// the next byte, and high bits 11 join them with the next three. For example, 0x81 0x04
		/// gives (1 &lt;&lt; 8) | 4 = 260 bytes, which is 130 characters.
		/// </summary>
		internal static string I(int I)
		{
			int num = 0;
			if ((data[I] & 0x80) == 0)
			{
				num = data[I];
				I++;
			}
			else if ((data[I] & 0x40) == 0)
			{
				num = ((data[I] & -129) << 8);
				num |= data[I + 1];
				I += 2;
			}
			else
			{
				num = ((data[I] & -193) << 24);
				num |= data[I + 1] << 16;
				num |= data[I + 2] << 8;
				num |= data[I + 3];
				I += 4;
			}
			// A zero length returns Empty without decoding anything.
			if (num < 1)
			{
				return string.Empty;
			}
			string ag = Encoding.Unicode.GetString(data, I, num);
			return string.Intern(ag);
		}
	}
}
