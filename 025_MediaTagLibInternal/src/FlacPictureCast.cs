using dn = TagLib.Flac;

namespace MediaTagLib.Internal
{
	internal sealed class FlacPictureCast
	{
		/// <summary>
		/// Null when the object is not a FLAC Picture.
		/// </summary>
		internal static dn.Picture From(object value)
		{
			return value as dn.Picture;
		}
	}
}
