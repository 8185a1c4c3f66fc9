/*
 * Keeps one static string-to-XmpNode dictionary reference, null until a caller assigns it.
 */
using System.Collections.Generic;

namespace MediaTagLib.Internal
{
	internal sealed class XmpNodeMapHolder
	{
		internal static Dictionary<string, TagLib.Xmp.XmpNode> Value;
	}
}
