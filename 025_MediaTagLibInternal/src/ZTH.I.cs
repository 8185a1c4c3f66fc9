using System;
using dn = Syromex.Multimedia.MetaTags.Mpeg4;

namespace MediaTagLib.Internal
{
	internal sealed class IsoUserDataBoxArrayLength
	{
		internal static UIntPtr Of(dn.IsoUserDataBox[] array)
		{
			// Length as an unsigned native integer.
			return (UIntPtr)(uint)array.Length;
		}
	}
}
