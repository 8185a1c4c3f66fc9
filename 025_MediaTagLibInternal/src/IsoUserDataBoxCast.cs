using dn = TagLib;

namespace MediaTagLib.Internal
{
	internal sealed class IsoUserDataBoxCast
	{
		/// <summary>
		/// Null when the object is not an IsoUserDataBox.
		/// </summary>
		internal static dn.Mpeg4.IsoUserDataBox From(object value)
		{
			return value as dn.Mpeg4.IsoUserDataBox;
		}
	}
}
