/*
 * Casts to PopularimeterFrame with as, giving null for other types or null.
 */
namespace MediaTagLib.Internal
{
	internal sealed class PopularimeterFrameCast
	{
		internal static TagLib.Id3v2.PopularimeterFrame From(object value)
		{
			return value as TagLib.Id3v2.PopularimeterFrame;
		}
	}
}
