/*
 * Keeps one static BoxHeader array reference, null until a caller assigns it.
 */
namespace MediaTagLib.Internal
{
	internal sealed class BoxHeaderArrayHolder
	{
		internal static TagLib.Mpeg4.BoxHeader[] Value;
	}
}
