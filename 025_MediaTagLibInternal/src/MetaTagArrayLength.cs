using System;
using dn = TagLib;

namespace MediaTagLib.Internal
{
	internal sealed class MetaTagArrayLength
	{
		internal static UIntPtr Of(dn.Tag[] array)
		{
			// Length as an unsigned native integer.
			return (UIntPtr)(uint)array.Length;
		}
	}
}
