/*
 * Keeps one static BoxHeader list reference, null until a caller assigns it.
 */
using System.Collections.Generic;

namespace MediaTagLib.Internal
{
	internal sealed class BoxHeaderListHolder
	{
		internal static List<TagLib.Mpeg4.BoxHeader> Value;
	}
}
