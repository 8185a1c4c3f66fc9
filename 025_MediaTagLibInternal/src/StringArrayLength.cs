/*
 * Returns a string array's length as UIntPtr via uint; a null array throws.
 */
using System;

namespace MediaTagLib.Internal
{
	internal sealed class StringArrayLength
	{
		internal static UIntPtr Of(string[] array)
		{
			return (UIntPtr)(uint)array.Length;
		}
	}
}
