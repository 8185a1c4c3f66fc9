/*
 * Keeps one static XmpTag reference, null until some caller assigns it.
 */
namespace MediaTagLib.Internal
{
	internal sealed class XmpTagHolder
	{
		internal static TagLib.Xmp.XmpTag Value;
	}
}
