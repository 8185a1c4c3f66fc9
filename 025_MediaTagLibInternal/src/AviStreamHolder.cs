using dn = TagLib.Riff;

namespace MediaTagLib.Internal
{
	internal sealed class AviStreamHolder
	{
		/// <summary>
		/// Shared static slot, null until assigned.
		/// </summary>
		internal static dn.AviStream Value;
	}
}
