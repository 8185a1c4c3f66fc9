/*
 * Keeps one static ImageTag reference, null until some caller assigns it.
 */
namespace MediaTagLib.Internal
{
	internal sealed class ImageTagHolder
	{
		internal static TagLib.Image.ImageTag Value;
	}
}
