/*
 * Keeps one static TermsOfUseFrame reference, null until a caller assigns it.
 */
namespace MediaTagLib.Internal
{
	internal sealed class TermsOfUseFrameHolder
	{
		internal static TagLib.Id3v2.TermsOfUseFrame Value;
	}
}
