/*
 * Keeps one static TagLib Tag reference, null until some caller assigns it.
 */
namespace MediaTagLib.Internal
{
	internal sealed class MetaTagHolder
	{
		internal static TagLib.Tag Value;
	}
}
