/*
 * Casts to PrivateFrame with as, giving null for other types or null.
 */
namespace MediaTagLib.Internal
{
	internal sealed class PrivateFrameCast
	{
		internal static TagLib.Id3v2.PrivateFrame From(object value)
		{
			return value as TagLib.Id3v2.PrivateFrame;
		}
	}
}
