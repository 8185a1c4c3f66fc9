using dn = TagLib;

namespace MediaTagLib.Internal
{
	internal sealed class TermsOfUseFrameHolder
	{
		/// <summary>
		/// Shared static slot; one value for the whole AppDomain, null until assigned.
		/// </summary>
		internal static dn.Id3v2.TermsOfUseFrame Value;
	}
}
