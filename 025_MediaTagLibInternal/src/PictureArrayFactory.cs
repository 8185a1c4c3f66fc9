using dn = TagLib;

namespace MediaTagLib.Internal
{
	internal sealed class PictureArrayFactory
	{
		/// <summary>
		/// Slots start as null.
		/// </summary>
		internal static dn.Picture[] Create(int length)
		{
			return new dn.Picture[length];
		}
	}
}
