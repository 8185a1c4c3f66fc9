/*
 * Returns the runtime type handle of the TagLib Mpeg AudioFile class.
 */
using System;

namespace MediaTagLib.Internal
{
	internal sealed class MpegAudioFileType
	{
		internal static RuntimeTypeHandle Handle()
		{
			return typeof(TagLib.Mpeg.AudioFile).TypeHandle;
		}
	}
}
