using System;

namespace ZALRELIN.Conversion
{
	/// <summary>
	/// Four-character codes as the encode parameters write them: "fcc://4cc/" and the four
	/// characters, the first in the lowest byte of the number. 0 is written as an empty string.
	/// </summary>
	internal static class FourCCConverter
	{
		private const string Prefix = "fcc://4cc/";

		public static uint FromString(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return 0;
			}
			if (text.StartsWith(Prefix, StringComparison.OrdinalIgnoreCase))
			{
				text = text.Substring(Prefix.Length);
			}
			uint code = 0;
			for (int i = 0; i < 4 && i < text.Length; i++)
			{
				code |= (uint)(byte)text[i] << (8 * i);
			}
			return code;
		}

		public static string ToString(uint code)
		{
			if (code == 0)
			{
				return string.Empty;
			}
			char[] chars = new char[4];
			for (int i = 0; i < 4; i++)
			{
				chars[i] = (char)((code >> (8 * i)) & 0xFF);
			}
			return Prefix + new string(chars);
		}
	}
}
