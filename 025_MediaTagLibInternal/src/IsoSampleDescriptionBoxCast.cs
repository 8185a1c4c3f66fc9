/*
 * Casts directly to IsoSampleDescriptionBox: other types throw InvalidCastException, and null
 * passes through.
 */
namespace MediaTagLib.Internal
{
	internal sealed class IsoSampleDescriptionBoxCast
	{
		internal static TagLib.Mpeg4.IsoSampleDescriptionBox From(object value)
		{
			return (TagLib.Mpeg4.IsoSampleDescriptionBox)value;
		}
	}
}
