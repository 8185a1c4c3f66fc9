/*
 * Allocates a FLAC BlockType array of the given length, every element zero-valued.
 */
namespace MediaTagLib.Internal
{
	internal sealed class BlockTypeArrayFactory
	{
		internal static TagLib.Flac.BlockType[] Create(int length)
		{
			return new TagLib.Flac.BlockType[length];
		}
	}
}
