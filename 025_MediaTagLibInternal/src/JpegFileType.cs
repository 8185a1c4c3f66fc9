/*
 * Returns the runtime type handle of the TagLib JPEG File class.
 */
using System;

namespace MediaTagLib.Internal
{
	internal sealed class JpegFileType
	{
		internal static RuntimeTypeHandle Handle()
		{
			return typeof(TagLib.Jpeg.File).TypeHandle;
		}
	}
}
