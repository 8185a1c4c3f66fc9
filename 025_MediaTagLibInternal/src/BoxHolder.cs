using dn = TagLib;

namespace MediaTagLib.Internal
{
	internal sealed class BoxHolder
	{
		/// <summary>
		/// Shared static slot, null until assigned.
		/// </summary>
		internal static dn.Mpeg4.Box Value;
	}
}
