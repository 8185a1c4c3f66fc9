/*
 * Returns an IFDStructure array's length as UIntPtr via uint; null throws.
 */
using System;

namespace MediaTagLib.Internal
{
	internal sealed class IfdStructureArrayLength
	{
		internal static UIntPtr Of(TagLib.IFD.IFDStructure[] array)
		{
			return (UIntPtr)(uint)array.Length;
		}
	}
}
