using dn = TagLib;

namespace MediaTagLib.Internal
{
	internal sealed class IsoVisualSampleEntryCast
	{
		/// <summary>
		/// Null when the object is not an IsoVisualSampleEntry.
		/// </summary>
		internal static dn.Mpeg4.IsoVisualSampleEntry From(object value)
		{
			return value as dn.Mpeg4.IsoVisualSampleEntry;
		}
	}
}
