using @as = TagLib.Flac;

namespace MediaTagLib.Internal
{
	internal sealed class BlockTypeArrayFactory
	{
		/// <summary>
		/// Slots start at the enum's zero value.
		/// </summary>
		internal static @as.BlockType[] Create(int length)
		{
			return new @as.BlockType[length];
		}
	}
}
