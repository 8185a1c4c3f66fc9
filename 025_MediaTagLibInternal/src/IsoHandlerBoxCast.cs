using dn = TagLib;

namespace MediaTagLib.Internal
{
	/// <summary>
	/// Yields null rather than throwing when the object is not an IsoHandlerBox.
	/// </summary>
	internal sealed class IsoHandlerBoxCast
	{
		internal static dn.Mpeg4.IsoHandlerBox From(object value)
		{
			return value as dn.Mpeg4.IsoHandlerBox;
		}
	}
}
