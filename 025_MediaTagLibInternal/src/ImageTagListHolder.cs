using System.Collections.Generic;
using dn = TagLib.Image;

namespace MediaTagLib.Internal
{
	internal sealed class ImageTagListHolder
	{
		/// <summary>
		/// Shared static list, null until assigned.
		/// </summary>
		internal static List<dn.ImageTag> Value;
	}
}
