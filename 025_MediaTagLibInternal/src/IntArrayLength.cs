/*
 * Returns an int array's length as UIntPtr via uint; a null array throws.
 */
using System;

namespace MediaTagLib.Internal
{
	internal sealed class IntArrayLength
	{
		internal static UIntPtr Of(int[] array)
		{
			return (UIntPtr)(uint)array.Length;
		}
	}
}
