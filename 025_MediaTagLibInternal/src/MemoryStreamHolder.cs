/*
 * Keeps one static MemoryStream reference, null until some caller assigns it.
 */
using System.IO;

namespace MediaTagLib.Internal
{
	internal sealed class MemoryStreamHolder
	{
		internal static MemoryStream Value;
	}
}
