using dn = TagLib;

namespace MediaTagLib.Internal
{
	internal sealed class RelativeVolumeFrameCast
	{
		/// <summary>
		/// Null when the object is not a RelativeVolumeFrame.
		/// </summary>
		internal static dn.Id3v2.RelativeVolumeFrame From(object value)
		{
			return value as dn.Id3v2.RelativeVolumeFrame;
		}
	}
}
