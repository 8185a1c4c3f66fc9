/*
 * Keeps one static string list reference, null until a caller assigns it.
 */
using System.Collections.Generic;

namespace MediaTagLib.Internal
{
	internal sealed class StringListHolder
	{
		internal static List<string> Value;
	}
}
