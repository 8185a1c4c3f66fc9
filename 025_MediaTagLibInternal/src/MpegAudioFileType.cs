using System;
using @as = TagLib.Mpeg;

namespace MediaTagLib.Internal
{
	internal sealed class MpegAudioFileType
	{
		/// <summary>
		/// Gives the handle of the MPEG AudioFile type, distinct from the MPEG File handle.
		/// </summary>
		internal static RuntimeTypeHandle Handle()
		{
			return typeof(@as.AudioFile).TypeHandle;
		}
	}
}
