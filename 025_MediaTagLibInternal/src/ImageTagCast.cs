/*
 * Casts to ImageTag with as, giving null for other types or null.
 */
namespace MediaTagLib.Internal
{
	internal sealed class ImageTagCast
	{
		internal static TagLib.Image.ImageTag From(object value)
		{
			return value as TagLib.Image.ImageTag;
		}
	}
}
