using System;
using @as = TagLib.Mpeg;

namespace MediaTagLib.Internal
{
	internal sealed class MpegFileType
	{
		internal static RuntimeTypeHandle Handle()
		{
			// Gives the runtime handle of the MPEG File type.
			return typeof(@as.File).TypeHandle;
		}
	}
}
