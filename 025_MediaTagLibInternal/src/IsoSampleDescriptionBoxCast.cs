using dn = TagLib;

namespace MediaTagLib.Internal
{
	internal sealed class IsoSampleDescriptionBoxCast
	{
		internal static dn.Mpeg4.IsoSampleDescriptionBox From(object value)
		{
			// Direct cast: a wrong type throws InvalidCastException instead of giving null.
			return (dn.Mpeg4.IsoSampleDescriptionBox)value;
		}
	}
}
