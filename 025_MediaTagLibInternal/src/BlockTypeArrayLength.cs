/*
 * Returns a BlockType array's length as UIntPtr via uint; a null array throws.
 */
using System;

namespace MediaTagLib.Internal
{
	internal sealed class BlockTypeArrayLength
	{
		internal static UIntPtr Of(TagLib.Flac.BlockType[] array)
		{
			return (UIntPtr)(uint)array.Length;
		}
	}
}
