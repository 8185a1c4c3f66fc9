/*
 * Casts directly to a SynchedText array: mismatched types throw, and null passes through.
 */
namespace MediaTagLib.Internal
{
	internal sealed class SynchedTextArrayCast
	{
		internal static TagLib.Id3v2.SynchedText[] From(object value)
		{
			return (TagLib.Id3v2.SynchedText[])value;
		}
	}
}
