/*
 * Casts to IsoHandlerBox with as, giving null for other types or null.
 */
namespace MediaTagLib.Internal
{
	internal sealed class IsoHandlerBoxCast
	{
		internal static TagLib.Mpeg4.IsoHandlerBox From(object value)
		{
			return value as TagLib.Mpeg4.IsoHandlerBox;
		}
	}
}
