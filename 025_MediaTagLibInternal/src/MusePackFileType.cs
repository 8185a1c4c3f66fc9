/*
 * Returns the runtime type handle of the TagLib MusePack File class.
 */
using System;

namespace MediaTagLib.Internal
{
	internal sealed class MusePackFileType
	{
		internal static RuntimeTypeHandle Handle()
		{
			return typeof(TagLib.MusePack.File).TypeHandle;
		}
	}
}
