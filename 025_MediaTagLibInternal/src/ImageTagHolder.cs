using dn = TagLib.Image;

namespace MediaTagLib.Internal
{
	internal sealed class ImageTagHolder
	{
		/// <summary>
		/// Shared static slot, null until assigned.
		/// </summary>
		internal static dn.ImageTag Value;
	}
}
