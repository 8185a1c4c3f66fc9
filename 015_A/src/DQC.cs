/*
 * Holds one static MemoryStream that BQC reads as its default buffer.
 */
#define TRACE
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Security;

namespace A
{
	internal sealed class DQC
	{
		internal static MemoryStream I;
	}
}
