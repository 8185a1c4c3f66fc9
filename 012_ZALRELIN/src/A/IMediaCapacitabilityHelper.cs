using System.Collections.Generic;
using System;
using System.Text;

namespace A
{
	[TNK]
	public static class IMediaCapacitabilityHelper
	{
		[TNK]
		public static IDictionary<string, bool> I(IFormatSupport I)
		{
			Dictionary<string, bool> result = new Dictionary<string, bool>();
			string[] entries = I.GC;
			if (entries != null)
			{
				foreach (string text in entries)
				{
					if (!string.IsNullOrEmpty(text))
					{
						// Add throws ArgumentException if two entries normalise to the same key;
						// null and empty entries are skipped.
						result.Add(CVK.Z(text), value: true);
					}
				}
			}
			return result;
		}

		[TNK]
		public static ICollection<string> I(IFormatSupport I, ICollection<string> Z)
		{
			List<string> list = new List<string>();
			IDictionary<string, bool> dictionary = IMediaCapacitabilityHelper.I(I);
			bool all = dictionary.ContainsKey(TWB.I(22237));
			if (all)
			{
				// When the accept-all key is present, the caller's own collection is returned, not
				// a copy.
				return Z;
			}
			foreach (string item in Z)
			{
				string key = RPK.CB(item).ToLower();
				if (dictionary.ContainsKey(key))
				{
					list.Add(item);
				}
			}
			return list;
		}

		[TNK]
		public static bool I(IFormatSupport I, string Z)
		{
			IDictionary<string, bool> dictionary = IMediaCapacitabilityHelper.I(I);
			if (!dictionary.ContainsKey(TWB.I(22237)))
			{
				return dictionary.ContainsKey(RPK.CB(Z).ToLower());
			}
			return true;
		}

		[TNK]
		public static string Z(IFormatSupport I, string Z)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(Z);
			stringBuilder.Append(TWB.I(22240));
			StringBuilder stringBuilder4 = new StringBuilder();
			string[] entries = I.GC;
			foreach (string arg in entries)
			{
				if (stringBuilder4.Length > 0)
				{
					stringBuilder4.Append(TWB.I(22245));
				}
				stringBuilder4.AppendFormat(TWB.I(22248), arg);
			}
			stringBuilder.Append(stringBuilder4.ToString());
			stringBuilder.Append(TWB.I(22259));
			stringBuilder.Append(stringBuilder4);
			return stringBuilder.ToString();
		}

		[TNK]
		public static bool jh(IFormatSupport I)
		{
			return ((int)I.IC & 8) == 8;
		}
	}
}
