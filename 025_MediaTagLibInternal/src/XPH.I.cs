using System;
using dn = Syromex.Multimedia.MetaTags;

namespace MediaTagLib.Internal
{
	internal sealed class MetaTagArrayLength
	{
		internal static UIntPtr Of(dn.MetaTag[] array)
		{
			// Length as an unsigned native integer.
			return (UIntPtr)(uint)array.Length;
		}
	}
}
