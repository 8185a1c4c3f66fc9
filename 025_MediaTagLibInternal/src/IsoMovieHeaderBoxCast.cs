using dn = TagLib;

namespace MediaTagLib.Internal
{
	internal sealed class IsoMovieHeaderBoxCast
	{
		/// <summary>
		/// Returns null when the object is not an IsoMovieHeaderBox.
		/// </summary>
		internal static dn.Mpeg4.IsoMovieHeaderBox From(object value)
		{
			return value as dn.Mpeg4.IsoMovieHeaderBox;
		}
	}
}
