using System;
using dn = TagLib.IFD;

namespace MediaTagLib.Internal
{
	internal sealed class IfdStructureArrayLength
	{
		internal static UIntPtr Of(dn.IFDStructure[] array)
		{
			// Length as an unsigned native integer.
			return (UIntPtr)(uint)array.Length;
		}
	}
}
