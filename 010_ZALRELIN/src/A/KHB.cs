using System;
using System.Text;

namespace A
{
#if ED_AS_PUBLIC
	public
#endif
	class KHB
	{
		internal static readonly byte[] data;

		static KHB()
		{
			if (data == null)
			{
				string resourceName = "QmFja3VwRGV2aWNlJA==";
				byte[] nameBytes = System.Convert.FromBase64String(resourceName);
				resourceName = System.Text.Encoding.UTF8.GetString(nameBytes, 0, nameBytes.Length);
				System.IO.Stream resource = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
				data = A.JHB.I(97, resource);
			}
		}

		internal static string I(int offset)
		{
			int length = 0;
			if ((data[offset] & 0x80) == 0)
			{
				length = data[offset];
				offset++;
			}
			else if ((data[offset] & 0x40) == 0)
			{
				length = (data[offset] & 0x7F) << 8;
				length |= data[offset + 1];
				offset += 2;
			}
			else
			{
				length = (data[offset] & 0x3F) << 24;
				length |= data[offset + 1] << 16;
				length |= data[offset + 2] << 8;
				length |= data[offset + 3];
				offset += 4;
			}

			if (length < 1)
			{
				return String.Empty;
			}
			string text = System.Text.Encoding.Unicode.GetString(data, offset, length);
			return System.String.Intern(text);
		}
	}
}
