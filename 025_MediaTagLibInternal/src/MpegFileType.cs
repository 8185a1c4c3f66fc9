/*
 * Returns the runtime type handle of the TagLib Mpeg File class.
 */
using System;

namespace MediaTagLib.Internal
{
	internal sealed class MpegFileType
	{
		internal static RuntimeTypeHandle Handle()
		{
			return typeof(TagLib.Mpeg.File).TypeHandle;
		}
	}
}
