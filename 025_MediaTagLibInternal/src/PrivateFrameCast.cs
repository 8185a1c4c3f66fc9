using dn = TagLib;

namespace MediaTagLib.Internal
{
	internal sealed class PrivateFrameCast
	{
		/// <summary>
		/// Null is returned for anything that is not a PrivateFrame.
		/// </summary>
		internal static dn.Id3v2.PrivateFrame From(object value)
		{
			return value as dn.Id3v2.PrivateFrame;
		}
	}
}
