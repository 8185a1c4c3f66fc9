/*
 * Returns a TagLib Tag array's length as UIntPtr via uint; null throws.
 */
using System;

namespace MediaTagLib.Internal
{
	internal sealed class MetaTagArrayLength
	{
		internal static UIntPtr Of(TagLib.Tag[] array)
		{
			return (UIntPtr)(uint)array.Length;
		}
	}
}
