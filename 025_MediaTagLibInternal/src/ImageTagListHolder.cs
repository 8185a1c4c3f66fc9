/*
 * Keeps one static ImageTag list reference, null until a caller assigns it.
 */
using System.Collections.Generic;

namespace MediaTagLib.Internal
{
	internal sealed class ImageTagListHolder
	{
		internal static List<TagLib.Image.ImageTag> Value;
	}
}
