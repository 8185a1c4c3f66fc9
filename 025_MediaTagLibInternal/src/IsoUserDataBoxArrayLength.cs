using System;
using dn = TagLib.Mpeg4;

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
