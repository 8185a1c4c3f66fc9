using System;
using @as = TagLib.MusePack;

namespace MediaTagLib.Internal
{
	internal sealed class MusePackFileType
	{
		internal static RuntimeTypeHandle Handle()
		{
			// Gives the runtime handle of the MusePack file type.
			return typeof(@as.File).TypeHandle;
		}
	}
}
