/*
 * Allocates a TagLib Tag array of the given length, with every element null.
 */
namespace MediaTagLib.Internal
{
	internal sealed class MetaTagArrayFactory
	{
		internal static TagLib.Tag[] Create(int length)
		{
			return new TagLib.Tag[length];
		}
	}
}
