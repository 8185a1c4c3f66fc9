/*
 * Keeps one static TagLib Properties reference, null until a caller assigns it.
 */
namespace MediaTagLib.Internal
{
	internal sealed class PropertiesHolder
	{
		internal static TagLib.Properties Value;
	}
}
