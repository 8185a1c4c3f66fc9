/*
 * Searches a YAI list by SG or BE using ordinal string equality. AB removes every BE match,
 * calling GF before and AU after each removal.
 */
using System.Collections;

namespace A
{
	[TNK]
	public static class IDeviceFileInfoListHelper
	{
		[TNK]
		public static bool I(YAI I, string Z)
		{
			foreach (VAI item in I)
			{
				if (string.Equals(((PJL)item).SG, Z))
				{
					return true;
				}
			}
			return false;
		}

		[TNK]
		public static bool Z(YAI I, string Z)
		{
			foreach (VAI item in I)
			{
				if (string.Equals(item.BE, Z))
				{
					return true;
				}
			}
			return false;
		}

		[TNK]
		public static bool AB(YAI I, string Z)
		{
			bool result = false;
			// Walking backwards keeps the indexes not yet visited valid after RemoveAt.
			for (int index = ((ICollection)I).Count - 1; index >= 0; index--)
			{
				VAI item = I[index];
				if (string.Equals(item.BE, Z))
				{
					item.GF();
					I.RemoveAt(index);
					item.AU();
					result = true;
				}
			}
			return result;
		}
	}
}
