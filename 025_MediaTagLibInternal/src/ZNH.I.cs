using System;
using @as = Syromex.Multimedia.MetaTags.MusePack;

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
