using System;
using @as = TagLib.Jpeg;

namespace MediaTagLib.Internal
{
	internal sealed class JpegFileType
	{
		/// <summary>
		/// Gives the runtime handle of the JPEG file type.
		/// </summary>
		internal static RuntimeTypeHandle Handle()
		{
			return typeof(@as.File).TypeHandle;
		}
	}
}
