/*
 * Returns the runtime type handle of the TagLib Mpeg4 File class.
 */
using System;

namespace MediaTagLib.Internal
{
	internal sealed class Mpeg4FileType
	{
		internal static RuntimeTypeHandle Handle()
		{
			return typeof(TagLib.Mpeg4.File).TypeHandle;
		}
	}
}
