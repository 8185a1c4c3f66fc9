using System.Collections.Generic;
using dn = TagLib.Mpeg4;

namespace MediaTagLib.Internal
{
	internal sealed class BoxHeaderListHolder
	{
		/// <summary>
		/// Shared static list, null until assigned.
		/// </summary>
		internal static List<dn.BoxHeader> Value;
	}
}
