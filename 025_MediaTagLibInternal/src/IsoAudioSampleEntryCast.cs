using dn = TagLib;

namespace MediaTagLib.Internal
{
	internal sealed class IsoAudioSampleEntryCast
	{
		internal static dn.Mpeg4.IsoAudioSampleEntry From(object value)
		{
			// Null when the object is not an IsoAudioSampleEntry.
			return value as dn.Mpeg4.IsoAudioSampleEntry;
		}
	}
}
