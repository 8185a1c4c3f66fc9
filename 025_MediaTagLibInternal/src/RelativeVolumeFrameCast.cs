/*
 * Casts to RelativeVolumeFrame with as, giving null for other types or null.
 */
namespace MediaTagLib.Internal
{
	internal sealed class RelativeVolumeFrameCast
	{
		internal static TagLib.Id3v2.RelativeVolumeFrame From(object value)
		{
			return value as TagLib.Id3v2.RelativeVolumeFrame;
		}
	}
}
