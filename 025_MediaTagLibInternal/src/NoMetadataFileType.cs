/*
 * Returns the runtime type handle of the TagLib image NoMetadata File class.
 */
using System;

namespace MediaTagLib.Internal
{
	internal sealed class NoMetadataFileType
	{
		internal static RuntimeTypeHandle Handle()
		{
			return typeof(TagLib.Image.NoMetadata.File).TypeHandle;
		}
	}
}
