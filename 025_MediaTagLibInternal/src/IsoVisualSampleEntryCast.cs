/*
 * Casts to IsoVisualSampleEntry with as, giving null for other types or null.
 */
namespace MediaTagLib.Internal
{
	internal sealed class IsoVisualSampleEntryCast
	{
		internal static TagLib.Mpeg4.IsoVisualSampleEntry From(object value)
		{
			return value as TagLib.Mpeg4.IsoVisualSampleEntry;
		}
	}
}
