/*
 * Keeps one static Stream reference, null until some caller assigns it.
 */
using System.IO;

namespace MediaTagLib.Internal
{
	internal sealed class StreamHolder
	{
		internal static Stream Value;
	}
}
