/*
 * Returns an IPicture array's length as UIntPtr via uint; a null array throws.
 */
using System;

namespace MediaTagLib.Internal
{
	internal sealed class PictureInterfaceArrayLength
	{
		internal static UIntPtr Of(TagLib.IPicture[] array)
		{
			return (UIntPtr)(uint)array.Length;
		}
	}
}
