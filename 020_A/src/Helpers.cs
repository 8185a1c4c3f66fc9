using System;
using System.Reflection;

namespace A
{
	/// <summary>Assembly comparison the bindings use to choose direct or super sends.</summary>
	static class CJE
	{
		internal static bool I (Assembly first, Assembly second)
		{
			return first == second;
		}
	}

	/// <summary>Handle comparison that Dispose uses to see whether the native object is gone.</summary>
	static class DJE
	{
		internal static bool I (IntPtr first, IntPtr second)
		{
			return first == second;
		}
	}

	/// <summary>The null that Dispose stores in the kept references.</summary>
	static class EJE
	{
		internal static readonly object I = null;
	}

	/// <summary>
	/// The result that RegCheck:version:email:langID:checkType: reports to the RegCheckerDelegate;
	/// it crosses as a plain int, and no file names its values.
	/// </summary>
	public enum XIE
	{
	}

	/// <summary>
	/// The kind of check RegCheck:version:email:langID:checkType: asks for; it crosses as a plain
	/// int, and no file names its values.
	/// </summary>
	public enum YIE
	{
	}
}
