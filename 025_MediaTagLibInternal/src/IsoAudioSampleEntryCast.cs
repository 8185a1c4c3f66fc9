/*
 * Casts to IsoAudioSampleEntry with as, giving null for other types or null.
 */
namespace MediaTagLib.Internal
{
	internal sealed class IsoAudioSampleEntryCast
	{
		internal static TagLib.Mpeg4.IsoAudioSampleEntry From(object value)
		{
			return value as TagLib.Mpeg4.IsoAudioSampleEntry;
		}
	}
}
