using dn = TagLib.Image;

namespace MediaTagLib.Internal
{
	internal sealed class ImageTagCast
	{
		internal static dn.ImageTag From(object value)
		{
			// Null when the object is not an ImageTag.
			return value as dn.ImageTag;
		}
	}
}
