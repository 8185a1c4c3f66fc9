/*
 * Keeps one static Encoding reference, null until some caller assigns it.
 */
using System.Text;

namespace MediaTagLib.Internal
{
	internal sealed class EncodingHolder
	{
		internal static Encoding Value;
	}
}
