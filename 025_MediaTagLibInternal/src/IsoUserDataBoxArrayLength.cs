/*
 * Returns an IsoUserDataBox array's length as UIntPtr via uint; null throws.
 */
using System;

namespace MediaTagLib.Internal
{
	internal sealed class IsoUserDataBoxArrayLength
	{
		internal static UIntPtr Of(TagLib.Mpeg4.IsoUserDataBox[] array)
		{
			return (UIntPtr)(uint)array.Length;
		}
	}
}
