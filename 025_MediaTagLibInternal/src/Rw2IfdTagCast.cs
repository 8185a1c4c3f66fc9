using dn = TagLib.Tiff.Rw2;

namespace MediaTagLib.Internal
{
	internal sealed class Rw2IfdTagCast
	{
		/// <summary>
		/// Null when the object is not an Rw2 IFDTag.
		/// </summary>
		internal static dn.IFDTag From(object value)
		{
			return value as dn.IFDTag;
		}
	}
}
