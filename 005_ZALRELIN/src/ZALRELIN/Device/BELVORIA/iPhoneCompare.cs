/*
 * Registers two scalar SQLite functions for sorting names. iPhoneSortKey turns NULL or empty text
 * into NULL and passes other text through unchanged. iPhoneSortSection files text under 0–25 by
 * its first ASCII letter, ignoring case, and uses 26 for everything else.
 */
using System;
using System.Data.SQLite;

namespace ZALRELIN.Device.BELVORIA
{
	[SQLiteFunction(Name = "iPhoneSortKey", Arguments = 1, FuncType = FunctionType.Scalar)]
	public class iPhoneSortKey : SQLiteFunction
	{
		public iPhoneSortKey()
		{
		}

		public override object Invoke(object[] args)
		{
			if (args[0] == DBNull.Value)
				return null;
			string t = (string)args[0];
			if (t.Length == 0)
				return null;
			return t;
		}
	}

	[SQLiteFunction(Name = "iPhoneSortSection", Arguments = 1, FuncType = FunctionType.Scalar)]
	public class iPhoneSortSection : SQLiteFunction
	{
		public iPhoneSortSection()
		{
		}

		public override object Invoke(object[] args)
		{
			if (args[0] == DBNull.Value)
				return 26;
			// Example: "banana" gives 1, "Zed" 25 and "9lives" 26; a non-text argument fails this
			// cast.
			string t = (string)args[0];
			if (t.Length == 0)
				return 26;
			char c = t[0];
			if (c >= 'A' && c <= 'Z')
				return c - 'A';
			else if (c >= 'a' && c <= 'z')
				return c - 'a';
			return 26;
		}
	}
}
