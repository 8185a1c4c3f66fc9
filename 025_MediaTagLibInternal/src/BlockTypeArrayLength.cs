using System;
using @as = TagLib.Flac;

namespace MediaTagLib.Internal
{
	internal sealed class BlockTypeArrayLength
	{
		/// <summary>
		/// Array length is never negative, so the cast through uint keeps the value; a null array
		/// throws NullReferenceException.
		/// </summary>
		internal static UIntPtr Of(@as.BlockType[] array)
		{
			return (UIntPtr)(uint)array.Length;
		}
	}
}
