using System.Collections.Generic;
using dn = TagLib.Xmp;

namespace MediaTagLib.Internal
{
	internal sealed class XmpNodeMapHolder
	{
		/// <summary>
		/// Shared static map, null until assigned.
		/// </summary>
		internal static Dictionary<string, dn.XmpNode> Value;
	}
}
