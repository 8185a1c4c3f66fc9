/*
 * Returns a SynchedText array's length as UIntPtr via uint; a null array throws.
 */
using System;

namespace MediaTagLib.Internal
{
	internal sealed class SynchedTextArrayLength
	{
		internal static UIntPtr Of(TagLib.Id3v2.SynchedText[] array)
		{
			return (UIntPtr)(uint)array.Length;
		}
	}
}
