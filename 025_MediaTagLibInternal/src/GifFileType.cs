/*
 * Returns the runtime type handle of the TagLib GIF File class.
 */
using System;

namespace MediaTagLib.Internal
{
	internal sealed class GifFileType
	{
		internal static RuntimeTypeHandle Handle()
		{
			return typeof(TagLib.Gif.File).TypeHandle;
		}
	}
}
