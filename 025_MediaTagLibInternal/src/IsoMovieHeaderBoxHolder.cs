using dn = TagLib.Mpeg4;

namespace MediaTagLib.Internal
{
	internal sealed class IsoMovieHeaderBoxHolder
	{
		/// <summary>
		/// Shared static slot, null until assigned.
		/// </summary>
		internal static dn.IsoMovieHeaderBox Value;
	}
}
