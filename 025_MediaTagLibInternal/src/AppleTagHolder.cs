using dn = TagLib.Mpeg4;

namespace MediaTagLib.Internal
{
	internal sealed class AppleTagHolder
	{
		/// <summary>
		/// Shared static slot, null until assigned.
		/// </summary>
		internal static dn.AppleTag Value;
	}
}
