/*
 * Casts to the NonContainer Tag with as, giving null for other types or null.
 */
namespace MediaTagLib.Internal
{
	internal sealed class NonContainerTagCast
	{
		internal static TagLib.NonContainer.Tag From(object value)
		{
			return value as TagLib.NonContainer.Tag;
		}
	}
}
