/*
 * Allocates a SynchedText array of the given length, with every element default-valued.
 */
namespace MediaTagLib.Internal
{
	internal sealed class SynchedTextArrayFactory
	{
		internal static TagLib.Id3v2.SynchedText[] Create(int length)
		{
			return new TagLib.Id3v2.SynchedText[length];
		}
	}
}
